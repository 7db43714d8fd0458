/*
 * Exercises the device side of the static Api against a sample device folder that each test gets
 * from Plug. It covers connection and reset, logging and errors, device and property queries, the
 * clock, firmware and configuration, licences, LED and buzzer, and the display with touch events.
 * Api keeps state across calls, such as the logging sink, AutoResetEnabled and event
 * subscriptions, so the tests that change these restore them in finally blocks. Plugging is
 * simulated by renaming the device folder, and WaitFor polls until the events raised for that
 * change have been seen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Calrefen.FullPage;
using Tests.Common;
using Xunit;

namespace Tests.FullPage
{
    /// <summary>Jobs F1-F8 of Calrefen.FullPage through Api and the stand-in libPageScanApi.so.</summary>
    public class ApiDeviceTests
    {
        /// <summary>A fresh sample device, connected and at factory settings; returns its folder.</summary>
        internal static string Plug()
        {
            // A new sample folder per call keeps files changed by one test, such as a rewritten
            // device.txt or a renamed folder, away from the next; Api connects to the pagescan
            // subfolder, and the reset brings settings like the clock (see F2) back to factory
            // values.
            string dir = Path.Combine(StubDevices.Fresh(), "pagescan");
            Api.ConnectToDevice();
            Api.ResetDevice();
            return dir;
        }

        /// <summary>
        /// Polls up to 200 times with 50 ms sleeps, about 10 seconds in all, then returns one last
        /// evaluation, so a condition that turns true after the final sleep still passes; used
        /// where events follow folder moves rather than a call.
        /// </summary>
        internal static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        /// <summary>
        /// A library error must both raise PsaException carrying the library's result and message
        /// and be logged at ERROR with the calling function's name; raising the threshold to Warn
        /// must then drop INFO lines.
        /// </summary>
        [Fact]
        public void F1_LogsAndThrowsTheLibrarysError()
        {
            Plug();
            var lines = new List<string>();
            Api.SetLogging(lines.Add, LogLevel.Info);
            try
            {
                // Disconnecting makes the next call fail with Device_NotConnected, and the
                // disconnect itself writes the INFO line checked below.
                Api.DisconnectFromDevice();
                var e = Assert.Throws<PsaException>(() => Api.GetBatteryChargeLevel());
                Assert.Equal(Result.Device_NotConnected, e.Result);
                Assert.Equal("GetBatteryChargeLevel: no device connected", e.Message);
                Assert.Contains(lines, l => l.Contains("ERROR GetBatteryChargeLevel : GetBatteryChargeLevel: no device connected"));
                Assert.Contains(lines, l => l.Contains("INFO  DisconnectFromDevice : disconnected"));

                // The same list stays the sink, so earlier lines remain; the check below passes
                // only if reconnecting at Warn adds no line naming ConnectToDevice, and the Plug
                // call ran before any logging was set.
                Api.SetLogging(lines.Add, LogLevel.Warn);
                Api.ConnectToDevice();
                Assert.DoesNotContain(lines, l => l.Contains("ConnectToDevice"));
            }
            finally
            {
                // Logging is switched off in finally so this list never collects lines from later
                // tests, even when an assertion above fails.
                Api.SetLogging(null, LogLevel.Off);
            }
        }

        /// <summary>
        /// ResetDevice must bring a clock set far ahead back to current UTC time, AutoResetEnabled
        /// must let a call on a disconnected device reconnect it, and renaming the device folder
        /// must raise Unplugged and then Plugged.
        /// </summary>
        [Fact]
        public void F2_ConnectsResetsAndReportsPlugging()
        {
            string dir = Plug();
            Assert.True(Api.IsDeviceConnected());
            Api.SetRealTimeClock(new DateTime(2030, 1, 1));
            Api.ResetDevice();
            // Five seconds allows for the time between reset and read; had the reset kept the
            // value set above, the difference would be years.
            Assert.True(Math.Abs((Api.GetRealTimeClock() - DateTime.UtcNow).TotalSeconds) < 5);
            Api.DisconnectFromDevice();
            Assert.False(Api.IsDeviceConnected());

            // With AutoResetEnabled the battery call succeeds on the disconnected device and
            // leaves it connected, whereas in F1 the same call throws Device_NotConnected.
            Api.AutoResetEnabled = true;
            try
            {
                Assert.Equal(87, Api.GetBatteryChargeLevel());
                Assert.True(Api.IsDeviceConnected());
            }
            finally
            {
                Api.AutoResetEnabled = false;
            }

            var states = new List<PlugState>();
            // Adds are locked so that plug events delivered while the test thread polls do not
            // interleave on the list.
            EventHandler<PlugEventArgs> handler = (s, e) => { lock (states) states.Add(e.State); };
            Api.OnDevicePlugged += handler;
            try
            {
                // With the folder renamed the device counts as unplugged, so ConnectToDevice fails
                // with Device_NotFound rather than Device_NotConnected.
                Directory.Move(dir, dir + ".away");
                Assert.True(WaitFor(() => states.Contains(PlugState.Unplugged)));
                Assert.False(Api.IsDevicePlugged());
                Assert.Equal(Result.Device_NotFound, Assert.Throws<PsaException>(() => Api.ConnectToDevice()).Result);
                Directory.Move(dir + ".away", dir);
                // Replugging raises Plugged but does not reconnect; IsDeviceConnected stays false
                // until ConnectToDevice is called.
                Assert.True(WaitFor(() => states.Contains(PlugState.Plugged)));
                Assert.False(Api.IsDeviceConnected());
            }
            finally
            {
                Api.OnDevicePlugged -= handler;
            }
        }

        /// <summary>
        /// Compares what Api reports with the values the sample device folder describes, then shows
        /// that removing a feature from device.txt makes the matching call fail with
        /// UnsupportedFunction.
        /// </summary>
        [Fact]
        public void F3_ReportsWhatTheDescriptionSays()
        {
            string dir = Plug();
            ApiInfo api = Api.GetApiInfo();
            Assert.Equal(3, api.ApiVersion);
            Assert.Equal("3.7.0", api.DllVersion);
            DeviceInfo device = Api.GetDeviceInfo();
            Assert.Equal(0x7A11, device.Vid);
            Assert.Equal(402, device.Version);
            Assert.Equal("Nov 20 2026", device.CompileDate);
            Assert.True(device.Features.HasFlag(DeviceInfoFlags.RealTimeClock | DeviceInfoFlags.Msr));
            ResolutionInfo res = Api.GetResolutionInfo(ScanResolution.Default);
            // 504 by 354 is the Default image size that F10's unclipped images also decode to;
            // 3937 pixels per metre is 100 dpi, since 3937 divided by 39.37 inches per metre is
            // 100.
            Assert.Equal(new[] { 504, 354, 3937 }, new[] { res.ImageWidth, res.ImageHeight, res.PixelPerMeterX });
            Assert.Equal(87, Api.GetBatteryChargeLevel());

            // Text properties read as numbers where they are numbers; support properties follow Features.
            Assert.Equal("PS26-000123", Api.GetProperty(PropertyKey.DeviceSerialNumber));
            // A serial number containing letters has no int reading, while the VID text parses
            // through GetPropertyInt.
            Assert.False(Api.HasPropertyInt(PropertyKey.DeviceSerialNumber));
            Assert.Equal(0x7A11, Api.GetPropertyInt(PropertyKey.DeviceVid));
            // The overload with a default returns 1 or 0 for support properties, from Features,
            // and returns the default -1 for the illumination variant, which the sample does not
            // provide.
            Assert.Equal(1, Api.GetProperty(PropertyKey.DeviceSupportUvLight, -1));
            Assert.Equal(0, Api.GetProperty(PropertyKey.DeviceSupportGlareReduction, -1));
            Assert.Equal(-1, Api.GetProperty(PropertyKey.DeviceIlluminationVariant, -1));
            // The firmware version text is read as the number 4.2.
            Assert.Equal(4.2, Api.GetPropertyDouble(PropertyKey.DeviceFirmwareVersionString));

            // With only Color left in Features the battery call, which returned 87 above, now
            // fails with UnsupportedFunction, without reconnecting.
            File.WriteAllText(Path.Combine(dir, "device.txt"), "Features=Color\n");
            Assert.Equal(Result.UnsupportedFunction, Assert.Throws<PsaException>(() => Api.GetBatteryChargeLevel()).Result);
        }

        [Fact]
        public void F4_KeepsTheClockSet()
        {
            // The clock read right after setting must fall within two seconds of the value set, so
            // it runs on from that value rather than reverting to the current time.
            Plug();
            var time = new DateTime(2027, 6, 30, 23, 59, 58);
            Api.SetRealTimeClock(time);
            Assert.InRange(Api.GetRealTimeClock(), time, time.AddSeconds(2));
        }

        [Fact]
        public void F5_TakesFirmwareUpdatesAndConfiguration()
        {
            string dir = Plug();
            // Firmware is Intel HEX text: each record ends with a checksum that makes its bytes
            // sum to zero modulo 256, and it ends with the :00000001FF end-of-file record; CRLF
            // and LF line ends are both accepted.
            Api.UpdateFirmware(Encoding.ASCII.GetBytes(":0400000001020304F2\r\n:00000001FF\r\n"));
            // The first record sums 04+00+00+00+01+02+03+04 = 0x0E, so F2 is right; the second
            // sums to 0x12 and needs EE, so F3 fails as record 2 with Intel_InvalidArgument.
            var e = Assert.Throws<PsaException>(() => Api.UpdateFirmware(Encoding.ASCII.GetBytes(":0400000001020304F2\n:0400040001020304F3\n:00000001FF\n")));
            Assert.Equal(Result.Intf_InvalidArgument, e.Result);
            Assert.Equal("UpdateFirmware: Intel HEX record 2: bad checksum", e.Message);
            // Records without the end-of-file record are refused too.
            Assert.Throws<PsaException>(() => Api.UpdateFirmware(Encoding.ASCII.GetBytes(":0400000001020304F2\n")));

            // After a Configuration update GetPentaConfig must equal configuration.txt in the
            // device folder byte for byte; SetPentaConfig then replaces that content.
            Api.UpdateDevice(DeviceUpdateType.Configuration, new byte[] { 1, 2, 3 });
            Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "configuration.txt")), Api.GetPentaConfig());
            Api.SetPentaConfig(new byte[] { 7, 8 });
            Assert.Equal(new byte[] { 7, 8 }, Api.GetPentaConfig());
        }

        /// <summary>
        /// Store must file a licence under the Guid field of its JSON, Retrieve must give back the
        /// exact text, and missing licences or text without a Guid must fail.
        /// </summary>
        [Fact]
        public void F6_StoresLicencesUnderTheirGuid()
        {
            Plug();
            Guid guid = Guid.NewGuid();
            // The Guid is written upper case inside braces, yet Exists and Retrieve find it from
            // the plain Guid value.
            string licence = "{ \"ArticleName\": \"Test\", \"Guid\": \"{" + guid.ToString().ToUpperInvariant() + "}\" }";
            Api.License.Store(licence);
            Assert.True(Api.License.Exists(guid));
            Assert.Equal(licence, Api.License.Retrieve(guid));
            Assert.Contains(guid, Api.License.Guids);
            Api.License.Remove(guid);
            Assert.False(Api.License.Exists(guid));

            // Once removed, Retrieve fails with Intf_InvalidArgument in its size query step, named
            // LicenseRetrieveSize in the message.
            var e = Assert.Throws<PsaException>(() => Api.License.Retrieve(guid));
            Assert.Equal(Result.Intf_InvalidArgument, e.Result);
            Assert.Equal("LicenseRetrieveSize: no licence " + guid, e.Message);
            Assert.Throws<PsaException>(() => Api.License.Remove(guid));
            // Text without a Guid field cannot be stored.
            Assert.Throws<PsaException>(() => Api.License.Store("{\"ArticleName\":\"Test\"}"));
        }

        [Fact]
        public void F7_KeepsLedAndBuzzerSettings()
        {
            Plug();
            // The bool picks one of two LEDs: settings stored for true read back unchanged after
            // UseStatusLed and SetExtStatusLed, while the other LED stays disabled.
            var led = new LedSettings { Enabled = true, Color = LedColor.Turquoise, Usage = LedUsage.Flashing, Duration = 3000, HighTime = 200, LowTime = 100 };
            Api.SetStatusLed(true, led);
            Api.UseStatusLed(true);
            Api.SetExtStatusLed(LedColor.Blue);
            Assert.Equal(led, Api.GetStatusLed(true));
            Assert.False(Api.GetStatusLed(false).Enabled);
            // Buzzer settings must likewise read back as set after UseBuzzer.
            var buzzer = new BuzzerSettings { Volume = 80, Duration = 500, HighTime = 50, LowTime = 25 };
            Api.SetBuzzer(buzzer);
            Api.UseBuzzer();
            Assert.Equal(buzzer, Api.GetBuzzer());
        }

        [Fact]
        public void F8_ShowsTextAndImagesAndReportsTouches()
        {
            Plug();
            // The display is 320 by 128 pixels.
            Assert.Equal(new Pair<int>(320, 128), Api.GetDisplayDimensions());
            var touches = new List<string>();
            EventHandler<TouchEventArgs> down = (s, e) => touches.Add("down " + e.Position.X + " " + e.Position.Y);
            EventHandler<TouchEventArgs> up = (s, e) => touches.Add("up " + e.Position.X + " " + e.Position.Y);
            Api.OnTouchDown += down;
            Api.OnTouchUp += up;
            try
            {
                Api.ShowDisplay("Place document");
                // The down and up pair arrives during ShowDisplay itself, so no WaitFor is needed;
                // positions are given as fractions, 0.25 and 0.5.
                Assert.Equal(new[] { "down 0.25 0.5", "up 0.25 0.5" }, touches);
            }
            finally
            {
                Api.OnTouchDown -= down;
                Api.OnTouchUp -= up;
            }

            using (var image = new Bitmap(40, 16))
            {
                // Images are stored by page and position, here 1,0 and 1,1, either from a Bitmap
                // or from PNG bytes with their width and height.
                Api.StoreDisplay(1, 0, image);
                Api.ShowDisplay(1, 0, "Stored");
                Api.ShowDisplay(image, "Now");
                byte[] png = Tools.BitmapToPng(image);
                Api.StoreDisplay(1, 1, png, 40, 16);
                Api.ShowDisplay(1, 1);
            }
            // After ClearDisplay slot 1,0 is empty, so showing it fails with a message naming the
            // page and position.
            Api.ClearDisplay(1, 0);
            var e2 = Assert.Throws<PsaException>(() => Api.ShowDisplay(1, 0));
            Assert.Equal("ShowDisplayImage: no display image at page 1 position 0", e2.Message);
        }
    }
}
