/*
 * Drives the page-scanner adapter directly against the pagescan sample, after StubDevices.Fresh
 * has copied the samples. Connected creates and connects a new adapter each time it is called.
 * Firmware sends a text as the firmware image, waits for the finished event and returns the
 * collected events. Editing or deleting the copied pagescan folder changes what Connect finds.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using DeviceUpdater.Model.Device;
using Tests.Common;
using Xunit;

namespace Tests.DeviceUpdater.Model
{
    /// <summary>The page scanner through Calrefen.FullPage over the libPageScanApi.so stand-in.</summary>
    public class PageScanDeviceTests
    {
        private static PageScanDevice Connected()
        {
            var device = new PageScanDevice();
            Assert.True(device.Connect());
            return device;
        }

        private static DeviceEvents Firmware(PageScanDevice device, string hex)
        {
            var events = new DeviceEvents();
            device.FirmwareUpdateProgressChanged += events.OnProgress;
            device.FirmwareUpdateFinished += events.OnFinished;
            // The Intel HEX text reaches the device as its ASCII characters, not as decoded
            // binary.
            Assert.True(device.SetFirmware(Encoding.ASCII.GetBytes(hex)));
            events.Wait();
            return events;
        }

        [Fact]
        public void ConnectReadsInformationAndFeatures()
        {
            StubDevices.Fresh();
            var scanner = Connected();
            Assert.Equal(CalrefenDeviceTypes.PageScanDevice, scanner.DeviceType);
            Assert.Equal(0x7A11, scanner.Vid);
            Assert.Equal(0x0042, scanner.Pid);
            Assert.Equal("00000004", scanner.FirmwareMajor);
            Assert.Equal("00000002", scanner.FirmwareMinorHex);
            Assert.Equal("Nov 20 2026 09:30:00", scanner.FirmwareCompileDateTime);
            Assert.Equal("PS26-000123", scanner.SerialNo);
            Assert.Equal("20261120", scanner.ProdId);
            Assert.True(scanner.SupportsClock && scanner.SupportsBuzzer && scanner.SupportsDisplay);
            scanner.Disconnect();
            Assert.False(scanner.Connected);
        }

        [Fact]
        public void FeaturesTheDeviceLacksStayOffAndUnpluggedDoesNotConnect()
        {
            var root = StubDevices.Fresh();
            var file = Path.Combine(root, "pagescan", "device.txt");
            // Dropping every Features= line leaves the device advertising no features.
            File.WriteAllLines(file, File.ReadAllLines(file).Where(l => !l.StartsWith("Features=")));
            // Each Connected() is a new adapter; Assert.False needs both flags false, so when
            // SupportsClock is false a second adapter is connected to read SupportsDisplay.
            Assert.False(Connected().SupportsClock || Connected().SupportsDisplay);
            Directory.Delete(Path.Combine(root, "pagescan"), true);
            // With its folder deleted the scanner is unplugged, so Connect returns false.
            Assert.False(new PageScanDevice().Connect());
        }

        [Fact]
        public void FirmwareAndBootloaderUpdate()
        {
            StubDevices.Fresh();
            var scanner = Connected();
            // A data record holding the single byte 0x41, then the end-of-file record; its
            // checksum BE is the two's complement of 01+00+00+00+41 = 0x42.
            var events = Firmware(scanner, ":0100000041BE\r\n:00000001FF\r\n");
            Assert.True(events.Finished.Successful);
            // Progress is reported once, with the value -1.
            Assert.Equal(new[] { -1 }, events.Progress);

            var boot = new DeviceEvents();
            scanner.BootloaderUpdateFinished += boot.OnFinished;
            Assert.True(scanner.SetBootloader(new byte[] { 1, 2, 3 }));
            Assert.True(boot.Wait());
        }

        [Fact]
        public void FirmwareThatIsNoIntelHexIsRefused()
        {
            StubDevices.Fresh();
            // Only the checksum differs from the good image, BF instead of BE, so the record fails
            // its Intel HEX check and the update ends unsuccessful.
            Assert.False(Firmware(Connected(), ":0100000041BF\r\n:00000001FF\r\n").Finished.Successful);
        }

        [Fact]
        public void ConfigurationIsSetAndReadBack()
        {
            StubDevices.Fresh();
            var scanner = Connected();
            // The sample starts with a non-empty configuration; after the update has finished,
            // GetConfig returns exactly the bytes that were set.
            Assert.NotEmpty(scanner.GetConfig());
            var events = new DeviceEvents();
            scanner.ConfigUpdateFinished += events.OnFinished;
            var config = Encoding.ASCII.GetBytes("Resolution=300\n");
            Assert.True(scanner.SetConfig(config));
            Assert.True(events.Wait());
            Assert.Equal(config, scanner.GetConfig());
        }

        [Fact]
        public void LicenceIsStoredListedAndShown()
        {
            StubDevices.Fresh();
            var scanner = Connected();
            var guid = Guid.NewGuid();
            var license = "{\"Guid\":\"" + guid + "\"}";
            var events = new DeviceEvents();
            scanner.LicenseSetFinished += events.OnFinished;
            // A licence holding only a Guid is accepted; it is then listed and shown as the exact
            // text that was set, while an unknown Guid shows null.
            Assert.True(scanner.SetLicense(license));
            Assert.True(events.Wait());
            Assert.Contains(guid, scanner.GetLicenseGuids());
            Assert.Equal(license, scanner.ShowLicense(guid));
            Assert.Null(scanner.ShowLicense(Guid.NewGuid()));
        }

        [Fact]
        public void DisplayImagesAndBuzzer()
        {
            StubDevices.Fresh();
            var scanner = Connected();
            var bmp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bmp");
            // A 32 by 16 bitmap saved as a BMP temporary file, used as the display image.
            using (var image = new Bitmap(32, 16))
            {
                image.Save(bmp, ImageFormat.Bmp);
            }
            // The same slot is stored, selected and cleared; a path that does not exist makes
            // StoreDisplayImage return false.
            Assert.True(scanner.StoreDisplayImage(bmp, 0, 3));
            scanner.UseDisplayImage(0, 3);
            scanner.ClearDisplayImage(0, 3);
            Assert.False(scanner.StoreDisplayImage(bmp + ".missing", 0, 3));

            // The sample's buzzer starts Off, and a volume that is set is read back unchanged.
            Assert.Equal(BuzzerVolume.Off, scanner.GetBuzzerVolume());
            scanner.SetBuzzerVolume(BuzzerVolume.Medium);
            Assert.Equal(BuzzerVolume.Medium, scanner.GetBuzzerVolume());
        }
    }
}
