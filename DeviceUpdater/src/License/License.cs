/*
 * Wraps a native license object and maps each managed property onto a named native property
 * through PropertyKey. Lists of serial numbers and credentials are read one index at a time: each
 * index gets a temporary Data or CredentialObject that the native call fills, and its contents are
 * copied out before that object is disposed. List setters clear the native list first and then add
 * each entry. Every native call's result is passed to LicenseException.Assert, and whole licenses
 * move in and out as JSON through ParseJson and SerializeJson.
 */
using DeviceUpdater.GlobalException;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DeviceUpdater.License
{
  public class License : PropertyObject, IDisposable
  {
    private bool _disposedValue = false;

    #region IDisposable
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!_disposedValue)
      {
        if (_handle != IntPtr.Zero)
        {
          Dll.DLIC_DeleteObject(_handle);
          _handle = IntPtr.Zero;
        }

        _disposedValue = true;
      }
    }

    ~License() { Dispose(false); }
    #endregion

    #region Properties

    public string ArticleName
    {
      get { return GetPropertyString(PropertyKey.LICENSE_ARTICLE_NAME); }
      set { SetPropertyString(PropertyKey.LICENSE_ARTICLE_NAME, value); }
    }

    public string ArticleNumber
    {
      get { return GetPropertyString(PropertyKey.LICENSE_ARTICLE_NUMBER); }
      set { SetPropertyString(PropertyKey.LICENSE_ARTICLE_NUMBER, value); }
    }

    public string Comments
    {
      get { return GetPropertyString(PropertyKey.LICENSE_COMMENTS); }
      set { SetPropertyString(PropertyKey.LICENSE_COMMENTS, value); }
    }

    public Int32 CompatibilityLevel
    {
      get { return GetPropertyInt(PropertyKey.LICENSE_COMPATIBILITY_LEVEL); }
      set { SetPropertyInt(PropertyKey.LICENSE_COMPATIBILITY_LEVEL, value); }
    }

    public DateTime CreationDate
    {
      // The getter parses with the current culture, while the setter writes the sortable "s"
      // pattern (yyyy-MM-ddTHH:mm:ss), which has no time zone part.
      get { return DateTime.Parse(GetPropertyString(PropertyKey.LICENSE_CREATION_DATE)); }
      set { SetPropertyString(PropertyKey.LICENSE_CREATION_DATE, value.ToString("s", CultureInfo.CreateSpecificCulture("en-US"))); }
    }

    public Int32 CredentialsCount
    {
      get { return GetPropertyInt(PropertyKey.LICENSE_CREDENTIALS_COUNT); }
      set { SetPropertyInt(PropertyKey.LICENSE_CREDENTIALS_COUNT, value); }
    }

    public string Description
    {
      get { return GetPropertyString(PropertyKey.LICENSE_DESCRIPTION); }
      set { SetPropertyString(PropertyKey.LICENSE_DESCRIPTION, value); }
    }

    public string[] DeviceSerialNumbers
    {
      get
      {
        // DeviceSerialNumbersCount is read again before each pass of the loop, and every index
        // gets a fresh Data that is disposed once its text has been copied.
        var result = new List<string>();

        for (int i = 0; i != DeviceSerialNumbersCount; ++i)
        {
          using (var data = new Data())
          {
            LicenseException.Assert(Dll.DLIC_License_DeviceSerialNumbersGet(this._handle, i, data._handle));
            result.Add(data.Text);
          }
        }

        return result.ToArray();
      }
      set
      {
        // The list is cleared before adding, so an empty array leaves no serial numbers, and
        // entries added before a failed add remain in the list.
        LicenseException.Assert(Dll.DLIC_License_DeviceSerialNumbersClear(this._handle));
        foreach (string value1 in value)
        {
          LicenseException.Assert(Dll.DLIC_License_DeviceSerialNumbersAdd(this._handle, value1));
        }
      }
    }

    public Int32 DeviceSerialNumbersCount
    {
      get { return GetPropertyInt(PropertyKey.LICENSE_DEVICE_SERIAL_NUMBERS_COUNT); }
      set { SetPropertyInt(PropertyKey.LICENSE_DEVICE_SERIAL_NUMBERS_COUNT, value); }
    }

    public Guid Guid
    {
      // new Guid(string) throws FormatException if the stored text is not a valid GUID; the setter
      // writes the default hyphenated form.
      get { return new Guid(GetPropertyString(PropertyKey.LICENSE_GUID)); }
      set { SetPropertyString(PropertyKey.LICENSE_GUID, value.ToString()); }
    }

    public string OrderNumber
    {
      get { return GetPropertyString(PropertyKey.LICENSE_ORDER_NUMBER); }
      set { SetPropertyString(PropertyKey.LICENSE_ORDER_NUMBER, value); }
    }
    #endregion

    public License() : base(Dll.DLIC_NewLicense()) { }

    public void AddCredential(Credential cred)
    {
      // The temporary CredentialObject is disposed when the using block ends, after the native add
      // call has returned.
      using (var cobj = new CredentialObject())
      {
        // A null feature is sent as an empty string.
        cobj.Feature = cred.Feature ?? "";
        foreach(var key in cred.Limitations)
        {
          cobj.SetLimitation(key.Key, key.Value);
        }

        LicenseException.Assert(Dll.DLIC_License_CredentialsAddObject(_handle, cobj._handle));
      }
    }

    public void ClearCredentials()
    {
      LicenseException.Assert(Dll.DLIC_License_CredentialsClear(_handle));
    }

    public Credential GetCredential(Int32 index)
    {
      // new Credential(cobj) copies the feature and every limitation into managed strings, so the
      // returned Credential stays usable after cobj is disposed.
      using (var cobj = new CredentialObject())
      {
        LicenseException.Assert(Dll.DLIC_License_CredentialsGet(_handle, index, cobj._handle));
        return new Credential(cobj);
      }
    }

    public Credential[] GetCredentials()
    {
      // The count is read once here, so credentials added while the loop runs are not picked up.
      int count = CredentialsCount;
      var result = new Credential[count];
      for (int i = 0; i != count; ++i)
      {
        result[i] = GetCredential(i);
      }
      return result;
    }

    public string[] GetCredentialsJson()
    {
      var result = new List<string>();

      // Unlike GetCredentials, CredentialsCount is read again on every pass of this loop.
      for (int i = 0; i != CredentialsCount; ++i)
      {
        using (var data = new Data())
        {
          LicenseException.Assert(Dll.DLIC_License_CredentialsGetJson(_handle, i, data._handle));
          result.Add(data.Text);
        }
      }

      return result.ToArray();
    }

    public void ParseJson(string json)
    {
      LicenseException.Assert(Dll.DLIC_License_ParseJson(_handle, json));
    }

    public string SerializeJson()
    {
      using (var data = new Data())
      {
        LicenseException.Assert(Dll.DLIC_License_SerializeJson(_handle, data._handle));
        return data.Text;
      }
    }

    public void SetCredentials(Credential[] creds)
    {
      // Clearing comes first, so an empty array leaves the license with no credentials.
      LicenseException.Assert(Dll.DLIC_License_CredentialsClear(_handle));

      foreach (var cred in creds)
      {
        AddCredential(cred);
      }
    }
    public void SetCredentialsJson(string[] value)
    {
      // Each string is handed to the native side as one JSON-encoded credential after the list is
      // cleared.
      LicenseException.Assert(Dll.DLIC_License_CredentialsClear(_handle));

      foreach (var cred in value)
      {
        LicenseException.Assert(Dll.DLIC_License_CredentialsAddJson(_handle, cred));
      }
    }

    /// <summary>
    /// Returns the same result as the DeviceSerialNumbers getter.
    /// </summary>
    public string[] GetDeviceSerialNumbers()
    {
      var result = new List<string>();

      for (int i = 0; i != DeviceSerialNumbersCount; ++i)
      {
        using (var data = new Data())
        {
          LicenseException.Assert(Dll.DLIC_License_DeviceSerialNumbersGet(_handle, i, data._handle));
          result.Add(data.Text);
        }
      }

      return result.ToArray();
    }
  }
}
