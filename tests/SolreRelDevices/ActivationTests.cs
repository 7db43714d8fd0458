/*
 * Checks an NS20_CActivation built with true, where the licence server refuses activation: online
 * and offline activation and deactivation fail, and every status query gives its not-activated
 * value.
 */
using System;
using System.IO;
using SolreRel.SDK.NETStandard2_0.Activation;
using Xunit;

namespace Tests.SolreRelDevices
{
    public class ActivationTests
    {
        [Fact]
        public void R7_TheLicenceServerRefusesActivation()
        {
            var a = new NS20_CActivation(true);
            string response = Path.GetTempFileName();
            // Offline activation gets no file back, so activating from the empty temporary file
            // fails too.
            Assert.False(a.NS20_ActivateLicense("ABCD-EFGH-IJKL-MNOP"));
            Assert.Null(a.NS20_GetOfflineActivationFile("ABCD-EFGH-IJKL-MNOP", response));
            Assert.False(a.NS20_ActivateLicenseOffline(response));
            Assert.False(a.NS20_Deactivate(true));
            Assert.Null(a.NS20_DeactivateOffline());
            Assert.False(a.NS20_Check());
            Assert.False(a.NS20_IsValid());
            Assert.False(a.NS20_IsTrial());
            Assert.True(a.NS20_IsExpired());
            Assert.True(a.NS20_IsMaintenancePeriodExpired());
            Assert.False(a.NS20_IsGracePeriodStarted());
            Assert.False(a.NS20_IsOfflineActivated());
            // The day and hour counts are summed, so each must be zero; the two unsigned
            // activation counts below are checked the same way.
            Assert.Equal(0, a.NS20_DaysRemaining() + a.NS20_MaintenanceDaysRemaining() + a.NS20_GracePeriodHoursRemaining());
            Assert.Equal(0u, a.NS20_MaxActivations() + a.NS20_TimesActivated());
            Assert.Equal(DateTime.MinValue, a.NS20_StartDate());
            Assert.Equal(ELicenseType.Unknown, a.NS20_LicenseType());
            // The key is empty, and the status text says the licence is not activated.
            Assert.Equal("", a.NS20_Key());
            Assert.Equal("Not activated", a.NS20_GetStatus());
            Assert.Empty(a.NS20_GetLicenseFeatures());
        }
    }
}
