/*
 * Wraps one inner activation object and exposes its operations under NS20_ names. The constructor
 * creates that object, and it is the only state the class holds. Every other method forwards to it
 * and returns its answer unchanged, except for two. The license type is cast into this file's
 * ELicenseType enum. The feature list is copied into a new list of SActivationFeature structs. No
 * method here checks arguments or results, so how every call behaves depends entirely on the
 * wrapped object.
 */
using System;
using System.Collections.Generic;

namespace SolreRel.SDK.NETStandard2_0.Activation
{
    /// <summary>
    /// _NLWebAPI_
    /// </summary>
    public enum ELicenseType
    {
        /// <summary>
        /// Only Perpetual and Unknown have explicit values. Subscription, TimeLimited and
        /// Consumption take 1, 2 and 3 from their order, so inserting or reordering members changes
        /// what those numbers map to.
        /// </summary>
        Perpetual = 0,
        Subscription,
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        TimeLimited,
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        Consumption,
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        Unknown = 100
    }

    /// <summary>
    /// <para>_NLWebAPI_</para>
    /// </summary>
    public class NS20_CActivation
    {
        /// <summary>
        /// Every NS20_ method reads this public field at call time, so assigning it another
        /// instance redirects all later calls, and assigning null makes them throw
        /// NullReferenceException.
        /// </summary>
        public SolreRel.SDK.Activation.CActivation mN48_Activation;

        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <param name="bUseLog">_NLWebAPI_</param>
        public NS20_CActivation(bool bUseLog = false)
        {
            // The inner object is built here with the logging choice, so the wrapper can be used
            // as soon as it is constructed, without a separate setup call.
            mN48_Activation = new SolreRel.SDK.Activation.CActivation(bUseLog);
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <param name="bUseLog">_NLWebAPI_</param>
        public void NS20_SetUseLog(bool bUseLog)
        {
            // Logging is passed through to the inner object at call time, so it can be switched
            // after construction without rebuilding the wrapper.
            mN48_Activation.SetUseLog(bUseLog);
        }

        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public bool NS20_ActivateLicense(string ActivationKey)
        {
            // The key is handed over as given, with no null or empty check here, and the boolean
            // comes straight from the inner call.
            return mN48_Activation.ActivateLicense(ActivationKey);
        }

        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public bool NS20_Check()
        {
            return mN48_Activation.Check();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public int NS20_DaysRemaining()
        {
            return mN48_Activation.DaysRemaining();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <param name="removeLocalData">_NLWebAPI_</param>
        /// <returns>_NLWebAPI_</returns>
        public bool NS20_Deactivate(bool removeLocalData = false)
        {
            return mN48_Activation.Deactivate(removeLocalData);
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <param name="deactivationRequestFile">_NLWebAPI_</param>
        /// <returns>_NLWebAPI_</returns>
        public string NS20_DeactivateOffline(string deactivationRequestFile = null)
        {
            // The default null for the request file is passed through as is, so what null means is
            // decided by the inner object.
            return mN48_Activation.DeactivateOffline(deactivationRequestFile);
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public DateTime NS20_GracePeriodEndDateTime()
        {
            return mN48_Activation.GracePeriodEndDateTime();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public double NS20_GracePeriodHoursRemaining()
        {
            return mN48_Activation.GracePeriodHoursRemaining();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public bool NS20_IsExpired()
        {
            return mN48_Activation.IsExpired();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public bool NS20_IsGracePeriodStarted()
        {
            return mN48_Activation.IsGracePeriodStarted();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public bool NS20_IsMaintenancePeriodExpired()
        {
            return mN48_Activation.IsMaintenancePeriodExpired();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public bool NS20_IsOfflineActivated()
        {
            return mN48_Activation.IsOfflineActivated();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public bool NS20_IsTrial()
        {
            return mN48_Activation.IsTrial();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public bool NS20_IsValid()
        {
            return mN48_Activation.IsValid();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public string NS20_Key()
        {
            return mN48_Activation.Key();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public int NS20_MaintenanceDaysRemaining()
        {
            return mN48_Activation.MaintenanceDaysRemaining();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public DateTime NS20_MaintenancePeriod()
        {
            return mN48_Activation.MaintenancePeriod();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public uint NS20_MaxActivations()
        {
            return mN48_Activation.MaxActivations();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public uint NS20_TimesActivated()
        {
            return mN48_Activation.TimesActivated();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public DateTime NS20_StartDate()
        {
            return mN48_Activation.StartDate();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public ELicenseType NS20_LicenseType()
        {
            // The cast keeps the numeric value: 2 becomes TimeLimited and 100 becomes Unknown. A
            // number with no named member, such as 7, stays an unnamed ELicenseType value rather
            // than being turned into Unknown, so callers that switch on the result need a default
            // branch.
            return (ELicenseType)mN48_Activation.LicenseType();
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <param name="ActivationKey">_NLWebAPI_</param>
        /// <param name="ActivationResponseFilePath">_NLWebAPI_</param>
        /// <returns>_NLWebAPI_</returns>
        public string NS20_GetOfflineActivationFile(string ActivationKey, string ActivationResponseFilePath)
        {
            // Both strings keep the caller's order in the forwarded call, and the returned string
            // is handed back without change.
            return mN48_Activation.GetOfflineActivationFile(ActivationKey,ActivationResponseFilePath);
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <param name="ActivationResponseFilePath">_NLWebAPI_</param>
        /// <returns>_NLWebAPI_</returns>
        public bool NS20_ActivateLicenseOffline(string ActivationResponseFilePath)
        {
            return mN48_Activation.ActivateLicenseOffline(ActivationResponseFilePath);
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public List<SActivationFeature> NS20_GetLicenseFeatures()
        {
            // The result list is created before the inner call, so callers always get a list
            // object, never null.
            var ResuList = new List<SActivationFeature>();
            var LicList = mN48_Activation.GetLicenseFeatures();
            // A null from the inner object yields an empty list. For example, no features and null
            // features both return Count 0.
            if (LicList != null)
            {
                foreach (var oAct in LicList)
                {
                    // SActivationFeature is a struct, so each entry is built as a separate value.
                    // Editing a returned entry does not affect the inner feature objects.
                    var resu = new SActivationFeature();
                    // Only Name, IsExpired and Code are copied across. Any other data on the inner
                    // feature objects is dropped.
                    resu.Name = oAct.Name;
                    resu.IsExpired = oAct.IsExpired;
                    resu.Code = oAct.Code;
                    // Entries are added in the order the inner collection enumerates them, so the
                    // output order follows the input order.
                    ResuList.Add(resu);
                }
            }
            // The returned list is newly built on every call, so callers may change it without
            // affecting later results.
            return ResuList;
        }
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        /// <returns>_NLWebAPI_</returns>
        public string NS20_GetStatus()
        {
            // The status string is returned exactly as the inner object produces it, with no
            // parsing or formatting here.
            return mN48_Activation.GetStatus();
        }
    }

    /// <summary>
    /// _NLWebAPI_
    /// </summary>
    public struct SActivationFeature
    {
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        public string Name;
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        public bool IsExpired;
        /// <summary>
        /// _NLWebAPI_
        /// </summary>
        public string Code;
    }
}
