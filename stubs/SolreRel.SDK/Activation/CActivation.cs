// Stand-in for the inner SolreRel SDK's CActivation, a licence server: it always refuses.
using System;
using System.Collections.Generic;

namespace SolreRel.SDK.Activation
{
    public enum ELicenseType { Perpetual = 0, Subscription, TimeLimited, Consumption, Unknown = 100 }

    public struct SActivationFeature
    {
        public string Name;
        public bool IsExpired;
        public string Code;
    }

    /// <summary>No key is ever accepted: nothing is activated, valid or in trial, and every count is 0. It logs nothing.</summary>
    public class CActivation
    {
        public CActivation(bool bUseLog) { }

        public void SetUseLog(bool bUseLog) { }

        public bool ActivateLicense(string ActivationKey) => false;

        public bool ActivateLicenseOffline(string ActivationResponseFilePath) => false;

        /// <summary>No request file is made for a refused activation.</summary>
        public string GetOfflineActivationFile(string ActivationKey, string ActivationResponseFilePath) => null;

        public bool Deactivate(bool removeLocalData) => false;

        public string DeactivateOffline(string deactivationRequestFile) => null;

        public bool Check() => false;

        public bool IsValid() => false;

        public bool IsTrial() => false;

        public bool IsExpired() => true;

        public bool IsGracePeriodStarted() => false;

        public bool IsMaintenancePeriodExpired() => true;

        public bool IsOfflineActivated() => false;

        public int DaysRemaining() => 0;

        public int MaintenanceDaysRemaining() => 0;

        public double GracePeriodHoursRemaining() => 0;

        public DateTime GracePeriodEndDateTime() => DateTime.MinValue;

        public DateTime MaintenancePeriod() => DateTime.MinValue;

        public DateTime StartDate() => DateTime.MinValue;

        public uint MaxActivations() => 0;

        public uint TimesActivated() => 0;

        public string Key() => "";

        public ELicenseType LicenseType() => ELicenseType.Unknown;

        public List<SActivationFeature> GetLicenseFeatures() => new List<SActivationFeature>();

        public string GetStatus() => "Not activated";
    }
}
