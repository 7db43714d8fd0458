/*
 * Drives the running window through App: each test starts the program with one sample plugged,
 * connects, and calls the same MainController methods as the window's handlers. It then checks the
 * status line, the visible tabs, the dialogs App closed and the device state. Tabs reads the
 * captions of the private tab control. Check asks UpdateValidator about a file name, using the
 * VID, PID and firmware the window currently shows. Updates go through App.Update, which
 * subscribes to the finished event, starts the update and waits; a few tests use UpdateValidator
 * or the schema alone.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Calrefen.DDA;
using DeviceUpdater;
using DeviceUpdater.Controller;
using DeviceUpdater.Model.Device;
using Tests.Common;
using Xunit;

namespace Tests.DeviceUpdater
{
    /// <summary>
    /// Jobs D1-D13 and D16: the window's actions, handed to MainController as its handlers do,
    /// against the sample devices.
    /// </summary>
    public class WindowTests
    {
        private static readonly string Packages = Path.Combine(StubDevices.RepoRoot, "stubs", "devices", "packages");

        /// <summary>
        /// The payload sent as firmware, bootloader and barcode firmware; the sample devices accept
        /// it.
        /// </summary>
        private static readonly byte[] Data = Encoding.ASCII.GetBytes("update data");

        private static string[] Tabs(App app)
        {
            return ((TabControl)app.Field("tcDeviceActions")).TabPages.Cast<TabPage>().Select(t => t.Text).ToArray();
        }

        /// <summary>
        /// The lambda picks a validator method, such as v =&gt; v.ValidateFirmware, which is then
        /// applied to the window's current VID, PID and firmware hex and to the given file name.
        /// </summary>
        private static ValidationResult Check(Func<UpdateValidator, Func<string, string, string, string, ValidationResult>> kind, string fileName)
        {
            Main main = MainController.MainForm;
            return kind(new UpdateValidator())(main.CurrentVid, main.CurrentPid, main.CurrentFirmwareHex, fileName);
        }

        [Fact]
        public void D01_TheWindowOpensAndTheProgramExits()
        {
            using (var app = new App(null))
            {
                // Without arguments the program runs in GUI mode; App has already waited for the
                // window to be visible.
                Assert.Equal(CallMode.Gui, MainController.CallMode);
                Assert.StartsWith("Zentrava DeviceUpdater 1.0.0.0 © 2011 - ", MainController.MainForm.Text);
                // Closing the window through Invoke, on its own thread, ends the program, and Main
                // then returns -1.
                MainController.MainForm.Invoke(new MethodInvoker(MainController.MainForm.Close));
                Assert.Equal(-1, app.Exit());
            }
        }

        [Fact]
        public void D02_ConnectShowsTheDeviceAndOnlyItsTabs()
        {
            using (var app = new App("dda/id1go"))
            {
                // Connecting the ID-1 GO fills in the device fields, with the VID in hexadecimal
                // with a 0x prefix, and shows only the tabs for its features.
                Assert.True(app.Connect());
                Assert.Equal("Device connected", app.Status);
                Assert.Equal("ID-1 GO", ((Label)app.Field("txtDeviceType")).Text);
                Assert.Equal("0x1ABE", MainController.MainForm.CurrentVid);
                Assert.Equal("ID1G-230517-0042", ((Label)app.Field("txtDeviceSerialNo")).Text);
                Assert.Equal(new[] { "General", "RFID", "SCR", "Buzzer", "License" }, Tabs(app));

                // Disconnecting resets the status line and leaves only the General tab.
                app.Controller.Disconnect();
                Assert.Equal("No device", app.Status);
                Assert.Equal(new[] { "General" }, Tabs(app));
            }
        }

        [Fact]
        public void D02_ConnectWithNothingPlugged()
        {
            using (var app = new App(null))
            {
                // App deleted every sample for a null device, so Connect reports false and the
                // status stays No device.
                Assert.False(app.Connect());
                Assert.Equal("No device", app.Status);
            }
        }

        [Fact]
        public void D03_FirmwareUpdate()
        {
            using (var app = new App("dda/id1go"))
            {
                app.Connect();
                // The file name matches the firmware rule for the connected ID-1 GO, and this
                // device takes firmware as a byte array, not as a stream.
                Assert.Equal(ValidationResult.Valid, Check(v => v.ValidateFirmware, "ID-1_GO_Firmware_10004.13.bin"));
                Assert.False(app.Device.SupportsFirmwareStreamUpdate);
                // As the window's handler does: every action is disabled while the update runs.
                var setFirmware = (Button)app.Field("btnDeviceSetFw");
                // The private flag is set directly, and UpdateGui runs through Invoke because
                // controls must be changed on the window's thread; the button must then be
                // disabled.
                typeof(Main).GetField("_updateInProgress", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(MainController.MainForm, true);
                MainController.MainForm.Invoke(new MethodInvoker(MainController.MainForm.UpdateGui));
                Assert.False(setFirmware.Enabled);

                Assert.True(app.Update(h => app.Controller.FirmwareUpdateFinished += h, () => app.Controller.SetFirmware(Data)).Successful);
                Assert.Equal("Firmware update successful", app.Status);
                // The confirmation dialog was closed by App.Wait, which recorded its title.
                Assert.Contains("Firmware updated", app.Dialogs);
                // Once it has ended, the actions are enabled again.
                app.Wait(() => setFirmware.Enabled);
            }
        }

        [Fact]
        public void D03_FirmwareUpdateAsAStream()
        {
            using (var app = new App("dda/penta4x"))
            {
                app.Connect();
                // The PENTA 4X sample allows a stream update, so the firmware is sent as a
                // MemoryStream over the same bytes.
                Assert.True(app.Device.SupportsFirmwareStreamUpdate);

                Assert.True(app.Update(h => app.Controller.FirmwareUpdateFinished += h, () => app.Controller.SetFirmwareStream(new MemoryStream(Data))).Successful);
                Assert.Equal("Firmware update successful", app.Status);
            }
        }

        [Fact]
        public void D03_TheValidatorRefusesAFirmwareFileForAnotherDevice()
        {
            using (var app = new App("dda/id1go"))
            {
                app.Connect();
                // A QUEUE Buster firmware name is refused for the ID-1 GO, and an ID-1 GO firmware
                // name is refused when it is checked as a bootloader.
                Assert.Equal(ValidationResult.NotValid, Check(v => v.ValidateFirmware, "QUEUE_Buster_Firmware_20001.4.bin"));
                Assert.Equal(ValidationResult.NotValid, Check(v => v.ValidateBootloader, "ID-1_GO_Firmware_10004.13.bin"));
            }
            var validator = new UpdateValidator();
            // No rule covers the device, or that kind of file.
            Assert.Equal(ValidationResult.NotDefined, validator.ValidateFirmware("0x1234", "0x0001", "1.0", "any.bin"));
            Assert.Equal("Unknown device", validator.GetDeviceTypeName("0x1234", "0x0001", "1.0"));
            // A known PENTA 4X VID and PID still give NotDefined for this configuration file name.
            Assert.Equal(ValidationResult.NotDefined, validator.ValidateConfig("0x1AC2", "0x0205", "11110101.35", "PENTA_Scanner_4X_Config_1.xml"));
        }

        [Fact]
        public void D04_ConfigurationSetSavedAndCompared()
        {
            using (var app = new App("dda/id1go"))
            {
                app.Connect();
                // Before the update the device holds the sample's config.ini, read from the copied
                // device folder.
                Assert.Equal(File.ReadAllBytes(Path.Combine(app.Devices, "dda", "id1go", "config.ini")), app.Device.GetConfig());
                string file = Path.Combine(Packages, "ID-1_GO_Config_20240301.ini");
                Assert.Equal(ValidationResult.Valid, Check(v => v.ValidateConfig, Path.GetFileName(file)));

                Assert.True(app.Update(h => app.Controller.ConfigUpdateFinished += h, () => app.Controller.SetConfig(File.ReadAllBytes(file))).Successful);
                Assert.Equal("Config update successful", app.Status);
                // After the update the device returns the package file's bytes unchanged.
                Assert.Equal(File.ReadAllBytes(file), app.Device.GetConfig());
            }
        }

        [Fact]
        public void D04_AConfigurationFileOfTheWrongFormat()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var validator = new UpdateValidator();
            // Writes the text to a file of the given name in a fresh temporary folder and checks
            // its format; the extension decides which check applies.
            Func<string, string, ValidationResult> format = (name, text) =>
            {
                File.WriteAllText(Path.Combine(folder, name), text);
                return validator.ValidateConfigFileFormat(Path.Combine(folder, name));
            };
            // Well-formed XML is valid and unclosed elements are not. An INI file of comments,
            // sections, key=value lines and blank lines is valid, but a line without = is not. An
            // unknown extension gives NotDefined.
            Assert.Equal(ValidationResult.Valid, format("a.xml", "<QueueBusterConfig><Display Brightness=\"80\" /></QueueBusterConfig>"));
            Assert.Equal(ValidationResult.NotValid, format("b.xml", "<QueueBusterConfig><Display>"));
            Assert.Equal(ValidationResult.Valid, format("c.ini", "; comment\n[Scan]\nResolution=600\n\n"));
            Assert.Equal(ValidationResult.NotValid, format("d.ini", "[Scan]\nResolution 600\n"));
            Assert.Equal(ValidationResult.NotDefined, format("e.cfg", "x"));
        }

        [Fact]
        public void D05_BootloaderUpdate()
        {
            using (var app = new App("dda/id1go"))
            {
                app.Connect();
                // The bootloader file name must match the connected device's rule before the
                // update starts.
                Assert.Equal(ValidationResult.Valid, Check(v => v.ValidateBootloader, "ID-1_GO_Bootloader_2.bin"));

                Assert.True(app.Update(h => app.Controller.BootloaderUpdateFinished += h, () => app.Controller.SetBootloader(Data)).Successful);
                Assert.Equal("Bootloader update successful", app.Status);
            }
        }

        [Fact]
        public void D06_Reboot()
        {
            using (var app = new App("dda/id1go"))
            {
                app.Connect();
                // A restart puts the smart-card reader back in its default mode.
                app.Device.SwitchScrMode(true);
                app.Device.Reboot();
                app.Controller.Disconnect();
                Assert.Equal("No device", app.Status);
                // A new handle on the sample device reads Driver, the mode from before
                // SwitchScrMode(true), after Reboot and Disconnect.
                Assert.Equal(DDARfidOperatingMode.Driver, new DDADevice("ID1\\0001").RfidOperatingMode);
            }
        }

        [Fact]
        public void D07_DisplayImagesAndFont()
        {
            using (var app = new App("dda/queuebuster"))
            {
                app.Connect();
                // The QUEUE Buster has a display, so its Display tab is shown.
                Assert.Contains("Display", Tabs(app));
                string image = Path.Combine(app.Devices, "image.bmp");
                // An 8 by 8 BMP written into the copied device folder.
                new Bitmap(8, 8).Save(image, ImageFormat.Bmp);

                // Image 40 of the window is bitmap 1, slot 7.
                Assert.True(app.Controller.StoreDisplayImage(image, 1, 7));
                app.Device.UseDisplayImage(1, 7);
                app.Device.ClearDisplayImage(1, 7);

                // A plain-text PGM (P2) of a single pixel, 1 by 1 with maximum 255 and value 0, is
                // accepted as a font.
                File.WriteAllText(Path.Combine(app.Devices, "font.pgm"), "P2\n1 1\n255\n0\n");
                Assert.True(app.Controller.SetFont(Path.Combine(app.Devices, "font.pgm")));
                // Each call refuses the other's file type: a PGM is not accepted as a display
                // image, and a BMP is not accepted as a font.
                Assert.False(app.Controller.StoreDisplayImage(Path.Combine(app.Devices, "font.pgm"), 0, 0));
                Assert.False(app.Controller.SetFont(image));
            }
        }

        [Fact]
        public void D08_Clock()
        {
            using (var app = new App("pagescan"))
            {
                app.Connect();
                // The page scanner has a clock, so the Clock tab is shown.
                Assert.Contains("Clock", Tabs(app));
                var time = new DateTime(2024, 3, 1, 12, 30, 0);
                ((PageScanDevice)app.Device).SetDeviceClock(time);
                // Setting the clock and reading it back gives the set time within five seconds.
                Assert.InRange(app.Device.GetDeviceClock(), time, time.AddSeconds(5));

                // The device clock keeps UTC, whatever the PC's time zone.
                string zone = Environment.GetEnvironmentVariable("TZ");
                // TZ is switched and TimeZoneInfo's cached data is cleared, so the changed setting
                // can take effect for DateTime.Now.
                Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
                TimeZoneInfo.ClearCachedData();
                try
                {
                    ((PageScanDevice)app.Device).SetDeviceClock(DateTime.Now);
                    // The device clock is read directly through the API and must fall within the
                    // five seconds before UtcNow.
                    Assert.InRange(Calrefen.FullPage.Api.GetRealTimeClock(), DateTime.UtcNow.AddSeconds(-5), DateTime.UtcNow);
                }
                finally
                {
                    // The old TZ is restored even when the check fails; a null value removes the
                    // variable again.
                    Environment.SetEnvironmentVariable("TZ", zone);
                    TimeZoneInfo.ClearCachedData();
                }
            }
        }

        [Fact]
        public void D09_RfidConfigurationResetToTheDefault()
        {
            using (var app = new App("dda/id1go"))
            {
                app.Connect();
                // The schema is read from Model\RfidConfig.xsd relative to the current folder,
                // which App set to the test's base directory.
                XmlSchema schema = XmlSchema.Read(new XmlTextReader("Model\\RfidConfig.xsd"), null);
                // The controller maps the device's ProdId to a name, and the default RFID config
                // is the embedded resource RfidConfig_ followed by that name.
                string name = app.Controller._rfidConfigTable[app.Device.ProdId];
                var config = XDocument.Load(typeof(Main).Assembly.GetManifestResourceStream("DeviceUpdater.Resources.RfidConfig_" + name + ".xml"));
                Assert.True(config.Validate(schema));

                // The default config must pass the schema and then be accepted by the device.
                Assert.True(app.Update(h => app.Controller.RfidConfigUpdateFinished += h, () => app.Controller.SetRfidConfig(config)).Successful);
                Assert.Equal("RFID config update successful", app.Status);
            }
        }

        [Fact]
        public void D09_AnRfidFileThatFailsTheSchema()
        {
            // No App runs here, so the schema path is built from the base directory.
            XmlSchema schema = XmlSchema.Read(new XmlTextReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Model", "RfidConfig.xsd")), null);
            Assert.True(XDocument.Load(Path.Combine(Packages, "ID-1_GO_RfidConfig.xml")).Validate(schema));
            // The package's RFID file passes, but the schema requires a Value on each Setting and
            // rejects two Settings with the same Name.
            Assert.False(XDocument.Parse("<RfidConfig Version=\"1\"><Setting Name=\"A\" /></RfidConfig>").Validate(schema));
            Assert.False(XDocument.Parse("<RfidConfig Version=\"1\"><Setting Name=\"A\" Value=\"1\" /><Setting Name=\"A\" Value=\"2\" /></RfidConfig>").Validate(schema));
        }

        [Fact]
        public void D10_SmartCardReaderMode()
        {
            using (var app = new App("dda/id1go"))
            {
                app.Connect();
                app.Device.SwitchScrMode(true);
                // The mode is read through a second handle on the sample device: Maintenance when
                // switched on, Driver when switched off.
                Assert.Equal(DDARfidOperatingMode.Maintenance, new DDADevice("ID1\\0001").RfidOperatingMode);
                app.Device.SwitchScrMode(false);
                Assert.Equal(DDARfidOperatingMode.Driver, new DDADevice("ID1\\0001").RfidOperatingMode);
            }
        }

        [Fact]
        public void D11_BuzzerVolume()
        {
            using (var app = new App("dda/id1go"))
            {
                app.Connect();
                // The ID-1 GO sample starts at Medium, and a volume that is set is read back.
                Assert.Equal(BuzzerVolume.Medium, app.Device.GetBuzzerVolume());
                app.Device.SetBuzzerVolume(BuzzerVolume.Loud);
                Assert.Equal(BuzzerVolume.Loud, app.Device.GetBuzzerVolume());
            }
        }

        [Fact]
        public void D12_LicenceStoredAndShown()
        {
            using (var app = new App("dda/id1go"))
            {
                app.Connect();
                string license = File.ReadAllText(Path.Combine(Packages, "ID-1_GO_License.lic"));
                Assert.True(app.Update(h => app.Controller.LicenseSetFinished += h, () => app.Controller.SetLicense(license)).Successful);
                Assert.Equal("License set successful", app.Status);

                Guid[] guids = app.Controller.GetLicenseGuids();
                // The package licence carries exactly this Guid, and LicenseWindow lists one name
                // for it.
                Assert.Equal(new[] { new Guid("6f1c2a5e-3b7d-4e21-9a0c-5d8e7f613b42") }, guids);
                Assert.Equal(new[] { "ID-1 GO RFID Reading" }, new LicenseWindow(guids).LicenseNames);
            }
        }

        [Fact]
        public void D12_ALicenceTheDeviceRefuses()
        {
            using (var app = new App("dda/id1go"))
            {
                app.Connect();
                // A licence without a Guid is started but ends unsuccessful, and nothing is
                // stored.
                Assert.False(app.Update(h => app.Controller.LicenseSetFinished += h, () => app.Controller.SetLicense("{ \"ArticleName\": \"no Guid\" }")).Successful);
                Assert.Equal("License set failed", app.Status);
                Assert.Empty(app.Controller.GetLicenseGuids());
            }
        }

        [Fact]
        public void D13_BarcodeReaderFirmwareUpdate()
        {
            using (var app = new App("dda/penta4x"))
            {
                app.Connect();
                // The PENTA 4X shows a BCR tab; its barcode firmware update reports through
                // FirmwareUpdateFinished, with the same status text as a firmware update.
                Assert.Contains("BCR", Tabs(app));
                Assert.True(app.Update(h => app.Controller.FirmwareUpdateFinished += h, () => app.Controller.SetBarcodeFirmware(Data)).Successful);
                Assert.Equal("Firmware update successful", app.Status);
            }
        }

        [Fact]
        public void D16_SwipeReaderFirmwareUpdate()
        {
            using (var app = new App("swipe"))
            {
                app.Connect();
                Assert.Equal(CalrefenDeviceTypes.SwipeReaderDevice, app.Device.DeviceType);
                // Intel HEX: an extended linear address record (type 04, checksum FA, the two's
                // complement of 02+04 = 0x06), then the end-of-file record.
                byte[] firmware = Encoding.ASCII.GetBytes(":020000040000FA\n:00000001FF\n");
                Assert.True(app.Update(h => app.Controller.FirmwareUpdateFinished += h, () => app.Controller.SetFirmware(firmware)).Successful);
                Assert.Equal("Firmware update successful", app.Status);
                // Firmware 5 asks for a new configuration.
                Assert.Contains("Configuration note", app.Dialogs);
            }
        }
    }
}
