/*
 * Wraps a native credential object reached through a handle: the constructor gets the handle from
 * DLIC_NewCredential, Feature maps to a string property, and limitations are string key/value
 * pairs that are read, set and removed through Dll calls. Every such call's Result goes to
 * LicenseException.Assert, which throws on failure. Reads fill a temporary Data object and take
 * the text from its "DataString" property. Dispose or the finalizer deletes the native object
 * once.
 */
using System;
using System.Collections.Generic;

namespace DeviceUpdater.License
{
    internal class CredentialObject : PropertyObject, IDisposable
    {
        #region constructor/destructor

        private bool _disposedValue;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Deletes the native object whether called from Dispose or the finalizer. The handle is
        /// then zeroed and _disposedValue set, so any later call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {

                Dll.DLIC_DeleteObject(_handle);
                _handle = IntPtr.Zero;

                _disposedValue = true;
            }
        }

        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization; this
        /// still releases the native handle.
        /// </summary>
        ~CredentialObject()
        {
            Dispose(false);
        }

        #endregion

        public string Feature
        {
            get { return GetPropertyString("Feature"); }
            set { SetPropertyString("Feature", value); }
        }

        public CredentialObject() : base(Dll.DLIC_NewCredential())
        {
        }

        /// <summary>
        /// This is a lazy iterator. The key list is fetched when enumeration starts, and each value
        /// costs one more native call through GetLimitation.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> EnumerateLimitations()
        {
            var keys = GetLimitationKeys();
            foreach (string key in keys)
            {
                yield return new KeyValuePair<string, string>(key, GetLimitation(key));
            }
        }

        public string GetLimitation(string key)
        {
            // The native call writes into this temporary Data object. The string is read before
            // the using block deletes it.
            using (Data dat = new Data())
            {
                LicenseException.Assert(Dll.DLIC_Credential_LimitationGet(_handle, key, dat._handle));
                return dat.GetPropertyString("DataString");
            }
        }

        public List<string> GetLimitationKeys()
        {
            var ret = new List<string>();

            // Keys are fetched by index from 0 to count-1; a count of 0 returns an empty list
            // without native key calls.
            int count = GetPropertyInt("LimitationKeysCount");

            for (int i = 0; i != count; ++i)
            {
                using (Data data = new Data())
                {
                    LicenseException.Assert(Dll.DLIC_Credential_LimitationKeyGet(_handle, i, data._handle));

                    ret.Add(data.GetPropertyString("DataString"));
                }
            }

            return ret;
        }

        public void RemoveLimitation(string key)
        {
            LicenseException.Assert(Dll.DLIC_Credential_LimitationRemove(_handle, key));
        }

        public void SetLimitation(string key, string value)
        {
            LicenseException.Assert(Dll.DLIC_Credential_LimitationSet(_handle, key, value));
        }
    }
}
