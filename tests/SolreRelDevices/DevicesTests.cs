/*
 * Tests NS20_CDevices against scanners described in the solrerel folder of the device directory.
 * Its devices.txt lists the connectable kinds, one line each, and its document folder holds what a
 * scan returns. Connected resets that directory, optionally replaces devices.txt with a single
 * line so another kind is plugged in, and connects by auto-detection. Results come back as return
 * codes, where 0 is success and Constants values mark connection failure or unsupported features,
 * and as events raised during the calls themselves. Size reads image dimensions from file headers,
 * so outputs can be checked without decoding the images.
 */
using System;
using System.IO;
using System.Linq;
using SolreRel.SDK.NETStandard2_0.Devices;
using Tests.Common;
using Xunit;

namespace Tests.SolreRelDevices
{
    public class DevicesTests
    {
        /// <summary>
        /// devices.txt is overwritten, not appended to, so the given kind is the only device
        /// present.
        /// </summary>
        private static NS20_CDevices Connected(string kindLine = null)
        {
            string dir = StubDevices.Fresh();
            if (kindLine != null) File.WriteAllText(Path.Combine(dir, "solrerel", "devices.txt"), kindLine + "\n");
            var d = new NS20_CDevices(IntPtr.Zero);
            Assert.Equal(0, d.ConnectDevice(EScanDevice.AutoDetect));
            return d;
        }

        /// <summary>
        /// Built from the STUB_DEVICES variable on each access, so it follows whatever directory
        /// the variable names at that moment.
        /// </summary>
        private static string Document => Path.Combine(Environment.GetEnvironmentVariable("STUB_DEVICES"), "solrerel", "document");

        /// <summary>Width and height from a BMP or PNG header.</summary>
        private static (int, int) Size(byte[] img) => img[0] == 'B'
            ? (BitConverter.ToInt32(img, 18), BitConverter.ToInt32(img, 22))
            : (img[18] << 8 | img[19], img[22] << 8 | img[23]);

        [Fact]
        public void R1_ConnectsTheSampleScannerAndRunsItsControls()
        {
            StubDevices.Fresh();
            var d = new NS20_CDevices(IntPtr.Zero);
            int changes = 0;
            // The sender must be this instance; connecting and disconnecting each raise the change
            // event once, giving 2.
            d.NS20_IDSnap950DXDeviceChange += (s, e) => { Assert.Same(d, s); changes++; };
            Assert.Equal(0, d.ConnectDevice(EScanDevice.IDSnap950DX));
            Assert.True(d.GetIsDeviceConnected());
            Assert.Equal(Constants.DeviceName_IDSnap950DX, d.GetDeviceName());
            Assert.Equal("2.3.1", d.GetFirmwareVersion());
            Assert.Equal("950DX-0104711", d.GetSerialNumber());
            Assert.Equal(0, d.Calibrate());
            Assert.Equal(0, d.PlaySound(200));
            Assert.Equal(0, d.RebootDevice());
            int status = 0;
            // A status of 1 means a card is ready, while the return value 0 only says the call
            // worked.
            Assert.Equal(0, d.IsCardReady(ref status));
            Assert.Equal(1, status);
            d.DisconnectDevice();
            Assert.False(d.GetIsDeviceConnected());
            Assert.Equal(2, changes);
        }

        [Fact]
        public void R1_KindNotPluggedInOrUnpluggedIsNotConnected()
        {
            string dir = StubDevices.Fresh();
            var d = new NS20_CDevices(IntPtr.Zero);
            // Asking for a kind that is not listed fails, and calls on the unconnected instance
            // return the same failure code.
            Assert.Equal(Constants.DeviceConnectionFail, d.ConnectDevice(EScanDevice.Thales));
            Assert.False(d.GetIsDeviceConnected());
            Assert.Equal(Constants.DeviceConnectionFail, d.Calibrate());
            int status = 0;
            Assert.Equal(Constants.DeviceConnectionFail, d.IsCardReady(ref status));
            Assert.Equal(0, d.ConnectDevice(EScanDevice.AutoDetect));
            // Removing the solrerel folder makes the connection report false without any
            // disconnect call; clearing STUB_DEVICES leaves nothing to auto-detect.
            Directory.Delete(Path.Combine(dir, "solrerel"), true);
            Assert.False(d.GetIsDeviceConnected());
            Environment.SetEnvironmentVariable("STUB_DEVICES", null);
            Assert.Equal(Constants.DeviceConnectionFail, d.ConnectDevice(EScanDevice.AutoDetect));
        }

        [Fact]
        public void R2_LicenceAndFeatureFlagsAreFalseWithoutActivation()
        {
            var d = Connected();
            // Reflection collects every public method whose name starts with GetIs, except the
            // connection check. There must be exactly 16, and each is invoked without arguments
            // and must return false, with its name as the failure message.
            var flags = typeof(NS20_CDevices).GetMethods().Where(m => m.Name.StartsWith("GetIs") && m.Name != "GetIsDeviceConnected").ToList();
            Assert.Equal(16, flags.Count);
            Assert.All(flags, m => Assert.False((bool)m.Invoke(d, null), m.Name));
        }

        [Fact]
        public void R3_ScanCardExReturnsTheRequestedImagesCroppedInTheRequestedFormatAndDpi()
        {
            var d = Connected();
            int acquired = 0;
            d.NS20_IDSnap950DXAcquireCompleted += (s, e) => acquired++;
            // At 600 DPI both requested images are 2024 by 1276 pixels; sides that were not
            // requested stay null.
            d.SetImageDPI(EImageDPI.IMAGE_600_DPI);
            var request = new SScanRequest { FrontVisible = true, BackIR = true, ImageFormat = "BMP", reserved = EReservedValue.ENull };
            var results = new SScanResults();
            Assert.Equal(0, d.ScanCardEx(ref request, ref results));
            Assert.Equal(0, results.ReturnValue);
            // The reserved value given in the request comes back in the results unchanged.
            Assert.Equal(EReservedValue.ENull, results.reserved);
            Assert.Equal((2024, 1276), Size(results.FrontImage));
            Assert.Equal((2024, 1276), Size(results.BackIRImage));
            Assert.Null(results.FrontIRImage);
            Assert.Null(results.BackImage);
            // GetScanResults returns the same array instance as the last scan, not a copy.
            Assert.Same(results.FrontImage, d.GetScanResults().FrontImage);
            Assert.Equal(1, acquired);
        }

        [Fact]
        public void R3_ScanCardWritesTheLightsAndSidesAsked()
        {
            var d = Connected();
            string dir = Path.Combine(Environment.GetEnvironmentVariable("STUB_DEVICES"), "out");
            Directory.CreateDirectory(dir);
            d.SetImageType(EImageType.IMAGE_TYPE_BMP);
            d.SetDuplexScanSide(EDX_SCAN_SIDE.DX_SCAN_SIDE_DUP);
            // With duplex and BMP set, each of the two given paths yields four files: the front,
            // the back with _back, and uncropped copies of both with _noncrop. The empty third
            // path writes nothing. Ordinal sorting makes the expected order independent of
            // culture.
            Assert.Equal(0, d.ScanCard(Path.Combine(dir, "ir.bmp"), Path.Combine(dir, "wh.bmp"), "", true));
            Assert.Equal(new[] { "ir.bmp", "ir_back.bmp", "ir_back_noncrop.bmp", "ir_noncrop.bmp", "wh.bmp", "wh_back.bmp", "wh_back_noncrop.bmp", "wh_noncrop.bmp" },
                Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal((1100, 720), Size(File.ReadAllBytes(Path.Combine(dir, "wh_noncrop.bmp"))));
            Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "wh_back.bmp")), d.GetScanResults().BackImage);
            // With only the back side selected, the image written to the second path matches the
            // white-light back image of the duplex scan.
            d.SetDuplexScanSide(EDX_SCAN_SIDE.DX_SCAN_SIDE_BACK);
            d.ScanCard("", Path.Combine(dir, "back.bmp"), "", false);
            Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "wh_back.bmp")), File.ReadAllBytes(Path.Combine(dir, "back.bmp")));
        }

        [Fact]
        public void R3_ScanWithNoDocumentOrNoDeviceFails()
        {
            var d = Connected();
            // With the document folder gone, IsCardReady still succeeds but reports status 0.
            Directory.Delete(Document, true);
            int status = 1;
            Assert.Equal(0, d.IsCardReady(ref status));
            Assert.Equal(0, status);
            var request = new SScanRequest { FrontVisible = true };
            var results = new SScanResults();
            // The scan fails with a negative code that is not the connection failure and is also
            // stored in ReturnValue; ScanCard returns the same code and writes no file.
            int code = d.ScanCardEx(ref request, ref results);
            Assert.True(code < 0 && code != Constants.DeviceConnectionFail);
            Assert.Equal(code, results.ReturnValue);
            Assert.Null(results.FrontImage);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            Assert.Equal(code, d.ScanCard("", file, "", false));
            Assert.False(File.Exists(file));
            d.DisconnectDevice();
            // After disconnecting, the connection failure code is returned instead.
            Assert.Equal(Constants.DeviceConnectionFail, d.ScanCardEx(ref request, ref results));
        }

        [Fact]
        public void R3_EventsOfTheConnectedKindAreRaised()
        {
            var d = new NS20_CDevices(IntPtr.Zero);
            var raised = new System.Collections.Generic.List<string>();
            // One EventHandler is attached to every public event, which reflection accepts only
            // where the event is declared with EventHandler, and each handler records its event's
            // name. They are attached before the reset and the connect, so the events of the
            // connect itself are recorded.
            foreach (var ev in typeof(NS20_CDevices).GetEvents())
                ev.AddEventHandler(d, new EventHandler((s, e) => raised.Add(ev.Name)));
            StubDevices.Fresh();
            File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("STUB_DEVICES"), "solrerel", "devices.txt"), "CalrefenPenta|CALREFEN Penta scanner|4.0|P-1\n");
            // Only events of the connected kind are raised, in the listed order: two on connect,
            // then four for the scan and two for the stripe read.
            d.ConnectDevice(EScanDevice.CalrefenPenta);
            Assert.Equal(new[] { "NS20_CalrefenPentaUpdatePlugState", "NS20_CalrefenPenta4xConnectionChanged" }, raised);
            raised.Clear();
            d.ScanCard("", "", "", false);
            d.GetMagneticStripeData();
            Assert.Equal(new[] { "NS20_CalrefenPentaOnDocPresented", "NS20_CalrefenPenta4xDocumentStatusChanged", "NS20_CalrefenPenta4xImageAvailableEvent",
                "NS20_CalrefenPenta4xImageRequestDoneEvent", "NS20_CalrefenPentaOnEventMagStripe", "NS20_CalrefenPenta4xMsrEvent" }, raised);
        }

        [Fact]
        public void R4_ReadsTheDocumentsMagneticStripe()
        {
            var d = Connected();
            // The tracks are read from tracks.txt in the document folder. RAW_Data is the three
            // tracks joined, and the model-specific call returns the same data. Without the file,
            // Track1 is null.
            SMagneticStripeData m = d.GetMagneticStripeData();
            Assert.Equal(";636000123456789=311219800101?", m.Track2);
            Assert.Equal(m.Track1 + m.Track2 + m.Track3, m.RAW_Data);
            Assert.StartsWith("%CAANYTOWN^DOE$JOHN", m.Track1);
            Assert.Equal(m.Track3, d.IDSnap950DX_GetMagneticStripeData().Track3);
            File.Delete(Path.Combine(Document, "tracks.txt"));
            Assert.Null(d.GetMagneticStripeData().Track1);
        }

        [Fact]
        public void R5_PerModelControlsAnswerOnlyTheirModel()
        {
            var d = Connected("CalrefenPenta|CALREFEN Penta scanner|4.0|P-1");
            var led = new SCalrefenPentaLedSettings { Enabled = true, Color = ECalrefenPentaLedColor.Turquoise, Usage = ECalrefenPentaLedUsage.Flashing, Duration = 500, HighTime = 100, LowTime = 50 };
            // LED settings are kept per bool argument, so the other one still reads as default;
            // the buzzer settings read back unchanged.
            d.CalrefenPenta_SetAndRunDeviceLed(true, led);
            Assert.Equal(led, d.CalrefenPenta_GetDeviceLedSettings(true));
            Assert.Equal(default(SCalrefenPentaLedSettings), d.CalrefenPenta_GetDeviceLedSettings(false));
            var buzzer = new SCalrefenPentaBuzzerSettings { Volume = 7, Duration = 300, HighTime = 20, LowTime = 10 };
            d.CalrefenPenta_SetAndRunDeviceBuzzer(buzzer);
            Assert.Equal(buzzer, d.CalrefenPenta_GetDeviceBuzzerSettings());
            // Controls for other models return their own not-supported result, and Twain duplex
            // reports false.
            Assert.Equal(Constants.DeviceFeatureNotSupported, d.IDSnap2000_SetLed(EIDSnap2000LedLight.LED_LIGHT_GREEN_ON));
            Assert.Equal(EIDSnap850DX_RetVal.IDSnap850DX_RetErr_NODEVICE, d.IDSnap850DX_SetCardScanStatus(EIDSnap850DX_MOVE_CARD_AFTER_SCAN.MoveToFront));
            Assert.False(d.Twain_IsSupportDuplex());

            d = Connected("IDSnap2000|IDSnap2000|1.2|S-2");
            Assert.Equal(0, d.IDSnap2000_SetLed(EIDSnap2000LedLight.LED_LIGHT_GREEN_ON));
            Assert.Equal(0, d.IDSnap2000_SetSensorLight(EIDSnap2000CameraSensorLight.SENSOR_LIGHT_UV));

            // The extra "duplex" field on the Twain line turns on duplex support, while light
            // sources stay unsupported.
            d = Connected("Twain|TWAIN scanner|1.0|T-3|duplex");
            Assert.True(d.Twain_IsSupportDuplex());
            Assert.False(d.Twain_IsSupportLightSources());
        }

        [Fact]
        public void R6_LogIsWrittenOnlyWhileOn()
        {
            var d = new NS20_CDevices(IntPtr.Zero);
            // The log file has a fixed name in the temporary folder and may hold earlier runs, so
            // unique GUIDs mark this run's lines.
            string log = Path.Combine(Path.GetTempPath(), "SolreRel.SDK.log"), on = Guid.NewGuid().ToString(), off = Guid.NewGuid().ToString();
            // Writes before SetUseLog(true) and after SetUseLog(false) are dropped; the one
            // written while logging is on appears after its type name.
            d.WriteToLog(off, ELogType.LOG_INFO);
            d.SetUseLog(true);
            d.WriteToLog(on, ELogType.LOG_ERROR);
            d.SetUseLog(false);
            d.WriteToLog(off, ELogType.LOG_INFO);
            string text = File.ReadAllText(log);
            Assert.Contains("LOG_ERROR " + on, text);
            Assert.DoesNotContain(off, text);
        }
    }
}
