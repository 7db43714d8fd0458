/*
 * Builds the three DDA-based adapters directly, without the window, and connects them to the
 * sample devices copied by StubDevices.Fresh. Each test calls Fresh first, so it starts from the
 * shipped sample state. Connected creates and connects an adapter of the given type and fails the
 * test if Connect returns false. Update outcomes are read from the finished events through
 * DeviceEvents.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Calrefen.DDA;
using DeviceUpdater.Model.Device;
using Tests.Common;
using Xunit;

namespace Tests.DeviceUpdater.Model
{
    /// <summary>ID-1 GO, PENTA 4X and QUEUE Buster over the Calrefen.DDA stand-in, as the controller creates them.</summary>
    public class DdaDeviceTests
    {
        private static T Connected<T>() where T : CalrefenDevice, new()
        {
            var device = new T();
            Assert.True(device.Connect());
            return device;
        }

        [Fact]
        public void ConnectReadsEachSample()
        {
            StubDevices.Fresh();
            var id1 = Connected<Id1Device>();
            Assert.Equal(CalrefenDeviceTypes.Id1Scanner, id1.DeviceType);
            Assert.Equal(0x1ABE, id1.Vid);
            Assert.Equal(0x0400, id1.Pid);
            Assert.Equal("00010004", id1.FirmwareMajor);
            Assert.Equal("00000012", id1.FirmwareMinorHex);
            Assert.Equal("ID1G-230517-0042", id1.SerialNo);
            Assert.Equal("ID1GO-R2", id1.ProdId);
            Assert.Equal("2023-05-17 09:42:11", id1.FirmwareCompileDateTime);
            // The ID-1 GO has RFID, buzzer and firmware support, but no barcode-reader firmware
            // update.
            Assert.True(id1.HasRfidReader && id1.SupportsBuzzer && id1.SupportsFirmware);
            Assert.False(id1.SupportsBarcodeFirmwareUpdate);
            Assert.Equal("ini", id1.ConfigurationFileExtension);

            var penta = Connected<Penta4XDevice>();
            Assert.Equal("11110101", penta.FirmwareMajorHex);
            Assert.Equal("BCR 3.2.1", penta.BarcodeFirmwareVersion);
            Assert.True(penta.SupportsFirmwareStreamUpdate);

            var qb = Connected<QueueBusterDevice>();
            Assert.Equal(0x0202, qb.Pid);
            Assert.True(qb.SupportsDisplay && qb.SupportsFont && qb.CanValidateConfigurationFile);
            Assert.False(qb.SupportsBuzzer || qb.HasRfidReader || qb.SupportsLicense);

            qb.Disconnect();
            Assert.False(qb.Connected);
        }

        [Fact]
        public void EmptyFirmwareIsRefused()
        {
            StubDevices.Fresh();
            var id1 = Connected<Id1Device>();
            var events = new DeviceEvents();
            id1.FirmwareUpdateFinished += events.OnFinished;
            // SetFirmware returns true because it only starts the update; the empty image is
            // refused afterwards, in the finished event.
            Assert.True(id1.SetFirmware(new byte[0]));
            Assert.False(events.Wait());
        }

        [Fact]
        public void ScrModeOnPenta()
        {
            StubDevices.Fresh();
            var penta = Connected<Penta4XDevice>();
            // A separate handle on the same sample device, used to read the RFID operating mode
            // that the adapter set.
            var observer = new DDADevice(@"PENTA\0001");
            penta.SwitchScrMode(true);
            Assert.Equal(DDARfidOperatingMode.DDA_RFID_OP_MODE_MAINTENANCE, observer.RfidOperatingMode);
            penta.SwitchScrMode(false);
            Assert.Equal(DDARfidOperatingMode.DDA_RFID_OP_MODE_DEFAULT, observer.RfidOperatingMode);
        }

        [Fact]
        public void RfidConfigurationNeedsAnRfidReader()
        {
            StubDevices.Fresh();
            var config = new XDocument(new XElement("RfidConfig", new XElement("Setting", new XAttribute("Name", "Baud"), new XAttribute("Value", "106"))));
            // The same config goes to a device with an RFID reader and to one without. Starting
            // succeeds for both, and the finished event succeeds exactly when HasRfidReader is
            // true: true for the ID-1 GO, false for the QUEUE Buster.
            foreach (CalrefenDevice device in new CalrefenDevice[] { Connected<Id1Device>(), Connected<QueueBusterDevice>() })
            {
                var events = new DeviceEvents();
                device.RfidConfigUpdateFinished += events.OnFinished;
                Assert.True(device.SetRfidConfig(config));
                Assert.Equal(device.HasRfidReader, events.Wait());
            }
        }

        /// <summary>
        /// Sets a licence and waits for it to finish. Progress must be reported exactly once, with
        /// the value -1, and the finished arguments are returned for the caller to check.
        /// </summary>
        private static UpdateFinishedEventArgs SetLicense(CalrefenDevice device, string license)
        {
            var events = new DeviceEvents();
            device.LicenseSetProgressChanged += events.OnProgress;
            device.LicenseSetFinished += events.OnFinished;
            Assert.True(device.SetLicense(license));
            events.Wait();
            Assert.Equal(new[] { -1 }, events.Progress);
            return events.Finished;
        }

        [Fact]
        public void LicenceIsStoredListedAndShown()
        {
            StubDevices.Fresh();
            var guid = Guid.NewGuid();
            var license = "{\"Guid\":\"" + guid + "\",\"Article\":\"MRZ Reader\"}";
            // Each device starts with no licences. After the set it lists only the new Guid,
            // ShowLicense returns the licence text unchanged, and an unknown Guid gives null.
            foreach (CalrefenDevice device in new CalrefenDevice[] { Connected<Id1Device>(), Connected<Penta4XDevice>() })
            {
                Assert.Empty(device.GetLicenseGuids());
                Assert.True(SetLicense(device, license).Successful);
                Assert.Equal(new[] { guid }, device.GetLicenseGuids());
                Assert.Equal(license, device.ShowLicense(guid));
                Assert.Null(device.ShowLicense(Guid.NewGuid()));
            }
        }

        [Theory]
        [InlineData("11110101", "2E", false, false)]
        [InlineData("11110101", "34", false, true)]
        [InlineData("11110100", "01", false, true)]
        public void PentaFirmwareRules(string major, string minor, bool barcode, bool stream)
        {
            // Rewrites the sample's FirmwareMajor and FirmwareMinor lines before connecting, so
            // Connect reads the altered values; each Replace only changes the file if device.txt
            // holds exactly the shipped line. No row allows a barcode firmware update; a stream
            // update is allowed for minor 34 and for major 11110100, but not for minor 2E.
            var root = StubDevices.Fresh();
            var file = Path.Combine(root, "dda", "penta4x", "device.txt");
            File.WriteAllText(file, File.ReadAllText(file).Replace("FirmwareMajor=11110101", "FirmwareMajor=" + major).Replace("FirmwareMinor=35", "FirmwareMinor=" + minor));
            var penta = Connected<Penta4XDevice>();
            Assert.Equal(barcode, penta.SupportsBarcodeFirmwareUpdate);
            Assert.Equal(stream, penta.SupportsFirmwareStreamUpdate);
        }
    }
}
