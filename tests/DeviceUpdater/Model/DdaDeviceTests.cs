using System;
using System.IO;
using System.Linq;
using System.Text;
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
            Assert.Equal("12", id1.FirmwareMinorHex);
            Assert.Equal("ID1G-230517-0042", id1.SerialNo);
            Assert.Equal("ID1GO-R2", id1.ProdId);
            Assert.Equal("2023-05-17 09:42:11", id1.FirmwareCompileDateTime);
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
        public void NothingPluggedConnectsNothing()
        {
            var root = StubDevices.Fresh();
            Directory.Delete(Path.Combine(root, "dda"), true);
            Assert.False(new Id1Device().Connect());
            Environment.SetEnvironmentVariable("STUB_DEVICES", null);
            Assert.False(new QueueBusterDevice().Connect());
        }

        [Fact]
        public void ConfigurationIsSetAndReadBack()
        {
            StubDevices.Fresh();
            var id1 = Connected<Id1Device>();
            Assert.StartsWith("[Scan]", Encoding.ASCII.GetString(id1.GetConfig()));
            var events = new DeviceEvents();
            id1.ConfigUpdateProgressChanged += events.OnProgress;
            id1.ConfigUpdateFinished += events.OnFinished;
            var config = Encoding.ASCII.GetBytes("[Scan]\nResolution=600\n");
            Assert.True(id1.SetConfig(config));
            Assert.True(events.Wait());
            Assert.Equal(100, events.Progress.Last());
            Assert.Equal(config, id1.GetConfig());
        }

        [Fact]
        public void FirmwareReportsProgressAndRebootsAfterwards()
        {
            StubDevices.Fresh();
            var id1 = Connected<Id1Device>();
            var events = new DeviceEvents();
            id1.FirmwareUpdateProgressChanged += events.OnProgress;
            id1.FirmwareUpdateFinished += events.OnFinished;
            Assert.True(id1.SetFirmware(new byte[1000]));
            Assert.True(events.Wait());
            Assert.Equal(new[] { 0, 25, 50, 75, 100 }, events.Progress);
            Assert.Equal(1, new DDADevice(@"ID1\0001").BootCount);
        }

        [Fact]
        public void FirmwareStreamAndBootloaderOnPenta()
        {
            StubDevices.Fresh();
            var penta = Connected<Penta4XDevice>();
            penta.RebootAfterFirmwareUpdate = false;
            var firmware = new DeviceEvents();
            penta.FirmwareUpdateFinished += firmware.OnFinished;
            Assert.True(penta.SetFirmwareStream(new MemoryStream(new byte[64])));
            Assert.True(firmware.Wait());
            Assert.Equal(0, new DDADevice(@"PENTA\0001").BootCount);

            var boot = new DeviceEvents();
            penta.BootloaderUpdateProgressChanged += boot.OnProgress;
            penta.BootloaderUpdateFinished += boot.OnFinished;
            Assert.True(penta.SetBootloader(new byte[16]));
            Assert.True(boot.Wait());
            Assert.Contains(100, boot.Progress);
        }

        [Fact]
        public void EmptyFirmwareIsRefused()
        {
            StubDevices.Fresh();
            var id1 = Connected<Id1Device>();
            var events = new DeviceEvents();
            id1.FirmwareUpdateFinished += events.OnFinished;
            Assert.True(id1.SetFirmware(new byte[0]));
            Assert.False(events.Wait());
        }

        [Fact]
        public void DisplayAndFontOnQueueBuster()
        {
            StubDevices.Fresh();
            var qb = Connected<QueueBusterDevice>();
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var bmp = Path.Combine(dir, "a.bmp");
            var bytes = new byte[70];
            bytes[0] = (byte)'B';
            bytes[1] = (byte)'M';
            File.WriteAllBytes(bmp, bytes);
            var pgm = Path.Combine(dir, "font.pgm");
            File.WriteAllText(pgm, "P5\n1 1\n255\n\0");
            var observer = new DDADevice(@"BGR\0001");

            Assert.True(qb.StoreDisplayImage(bmp, 1, 7));
            qb.UseDisplayImage(1, 7);
            Assert.Equal(bytes, observer.ShownDisplayImage);
            qb.ClearDisplayImage(1, 7);
            Assert.Null(observer.ShownDisplayImage);
            Assert.False(qb.StoreDisplayImage(pgm, 0, 0));
            Assert.False(qb.StoreDisplayImage(bmp, 4, 0));

            Assert.True(qb.SetFont(pgm));
            Assert.False(qb.SetFont(bmp));
        }

        [Fact]
        public void BuzzerRebootAndScrMode()
        {
            StubDevices.Fresh();
            var penta = Connected<Penta4XDevice>();
            Assert.Equal(BuzzerVolume.Loud, penta.GetBuzzerVolume());
            penta.SetBuzzerVolume(BuzzerVolume.Low);
            Assert.Equal(BuzzerVolume.Low, penta.GetBuzzerVolume());

            var id1 = Connected<Id1Device>();
            var observer = new DDADevice(@"ID1\0001");
            id1.SwitchScrMode(true);
            Assert.Equal(DDARfidOperatingMode.Maintenance, observer.RfidOperatingMode);
            id1.SwitchScrMode(false);
            Assert.Equal(DDARfidOperatingMode.Driver, observer.RfidOperatingMode);
            penta.SwitchScrMode(true);
            Assert.Equal(DDARfidOperatingMode.DDA_RFID_OP_MODE_MAINTENANCE, new DDADevice(@"PENTA\0001").RfidOperatingMode);

            id1.SwitchScrMode(true);
            id1.Reboot();
            Assert.Equal(1, observer.BootCount);
            Assert.Equal(DDARfidOperatingMode.Driver, observer.RfidOperatingMode);
        }

        [Fact]
        public void RfidConfigurationNeedsAnRfidReader()
        {
            StubDevices.Fresh();
            var config = new XDocument(new XElement("RfidConfig", new XElement("Setting", new XAttribute("Name", "Baud"), new XAttribute("Value", "106"))));
            foreach (CalrefenDevice device in new CalrefenDevice[] { Connected<Id1Device>(), Connected<QueueBusterDevice>() })
            {
                var events = new DeviceEvents();
                device.RfidConfigUpdateFinished += events.OnFinished;
                Assert.True(device.SetRfidConfig(config));
                Assert.Equal(device.HasRfidReader, events.Wait());
            }
            Assert.Contains("Baud", Encoding.UTF8.GetString(new DDADevice(@"ID1\0001").RfidConfiguration));
        }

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
            foreach (CalrefenDevice device in new CalrefenDevice[] { Connected<Id1Device>(), Connected<Penta4XDevice>() })
            {
                Assert.Empty(device.GetLicenseGuids());
                Assert.True(SetLicense(device, license).Successful);
                Assert.Equal(new[] { guid }, device.GetLicenseGuids());
                Assert.Equal(license, device.ShowLicense(guid));
                Assert.Null(device.ShowLicense(Guid.NewGuid()));
            }
        }

        [Fact]
        public void LicenceWithoutGuidIsRefused()
        {
            StubDevices.Fresh();
            var id1 = Connected<Id1Device>();
            Assert.False(SetLicense(id1, "{\"Article\":\"MRZ Reader\"}").Successful);
            Assert.Empty(id1.GetLicenseGuids());
        }

        [Fact]
        public void BarcodeFirmwareOnPenta()
        {
            StubDevices.Fresh();
            var penta = Connected<Penta4XDevice>();
            Assert.True(penta.SupportsBarcodeFirmwareUpdate);
            var events = new DeviceEvents();
            penta.FirmwareUpdateProgressChanged += events.OnProgress;
            penta.FirmwareUpdateFinished += events.OnFinished;
            penta.SetBarcodeFirmware(new byte[8]);
            Assert.True(events.Wait());
            Assert.Equal(0, events.Progress.First());
            Assert.Equal(100, events.Progress.Last());
        }

        [Theory]
        [InlineData("11110101", "2E", false, false)]
        [InlineData("11110101", "34", false, true)]
        [InlineData("11110100", "01", false, true)]
        public void PentaFirmwareRules(string major, string minor, bool barcode, bool stream)
        {
            var root = StubDevices.Fresh();
            var file = Path.Combine(root, "dda", "penta4x", "device.txt");
            File.WriteAllText(file, File.ReadAllText(file).Replace("FirmwareMajor=11110101", "FirmwareMajor=" + major).Replace("FirmwareMinor=35", "FirmwareMinor=" + minor));
            var penta = Connected<Penta4XDevice>();
            Assert.Equal(barcode, penta.SupportsBarcodeFirmwareUpdate);
            Assert.Equal(stream, penta.SupportsFirmwareStreamUpdate);
        }
    }
}
