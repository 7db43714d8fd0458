/*
 * Holds one license credential as a feature name and a map of limitation keys to values, filled by
 * a caller or copied from a CredentialObject read back from a license.
 */
using DeviceUpdater.GlobalException;
using System.Collections.Generic;

namespace DeviceUpdater.License
{
  public class Credential
  {
    public string Feature
    {
      get;
      set;
    }
    public Dictionary<string, string> Limitations = new Dictionary<string, string>();

    public Credential()
    {
    }

    internal Credential(CredentialObject ob)
    {
      Feature = ob.Feature;

      foreach(var key in ob.GetLimitationKeys())
      {
        Limitations[key] = ob.GetLimitation(key);
      }
    }
  }
}
