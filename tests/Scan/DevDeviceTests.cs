/*
 * Drives a DevDevice through its lower-level calls. Each test opens a fresh instance through
 * OpenDevice, which resets the device directory, opens the device and drains the runtime event
 * queue until the state is Good. The tests cover mode and light settings, raw flash and the flash
 * file index, EEPROM keys, and sensor, color and geometry calibrations with their memory-to-flash
 * round trips. They also cover image work on the sample document, whose expected rectangles and
 * MRZ text come from files beside it, and the proximity and log handlers. Each round trip is
 * checked by reading the value back after setting it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Calrefen.Scan;
using Tests.Common;
using Xunit;

namespace Tests.Scan
{
    public class DevDeviceTests
    {
        /// <summary>
        /// Open alone is not enough, because the state only reaches Good once the queued events are
        /// handled. HandleNextEvent is therefore called until it returns false before State is
        /// checked. The caller owns the returned device and disposes it with using.
        /// </summary>
        private static DevDevice OpenDevice()
        {
            StubDevices.Fresh();
            DevDevice device = new DevDevice(null);
            device.Open();
            while (Runtime.HandleNextEvent(100)) { }
            Assert.Equal(CommState.Good, device.State);
            return device;
        }

        /// <summary>
        /// Returns the text after the first "key=" line in the file. First throws if no line starts
        /// with it, so a missing key fails the test instead of yielding null. For the line
        /// "resolution=600" and key "resolution", the substring skips 11 characters and gives
        /// "600".
        /// </summary>
        private static string Value(string file, string key)
        {
            return File.ReadAllLines(file).First(l => l.StartsWith(key + "=")).Substring(key.Length + 1);
        }

        /// <summary>
        /// Reads a comma-separated rectangle from document.txt in the given folder; the tests index
        /// it as x, y, width, height, so "10,20,300,200" becomes {10, 20, 300, 200}.
        /// </summary>
        private static int[] Rect(string doc, string key)
        {
            return Value(Path.Combine(doc, "document.txt"), key).Split(',').Select(int.Parse).ToArray();
        }

        [Fact]
        public void S10_RfidModeGenerationAndLightPositions()
        {
            using (DevDevice device = OpenDevice())
            {
                device.RfidOperationMode = RfidOperationMode.MaintenanceEnter;
                Assert.Equal(RfidOperationMode.MaintenanceEnter, device.RfidOperationMode);
                Assert.Equal(DeviceGeneration.Icon2, device.GetDeviceGeneration());
                // Light positions are flags, so two corners go combined in a single call.
                device.SetLightPosition(Light.Visible, LightPositions.TopLeft | LightPositions.BottomRight);
            }
        }

        [Fact]
        public void S11_FlashFlashFileIndexAndEeprom()
        {
            using (DevDevice device = OpenDevice())
            {
                // Writes three bytes at offset 4000 and reads the same span back; the last
                // argument is the length in both calls.
                device.SetFlash(new byte[] { 1, 2, 3 }, 4000, 3);
                Assert.Equal(new byte[] { 1, 2, 3 }, device.GetFlash(4000, 3));

                FlashFileIndex index = device.FlashIndex;
                // Format empties the index first, so the listing below holds only the two entries
                // added here.
                index.Format();
                index.SetFile("calib.bin", Encoding.ASCII.GetBytes("geometry"));
                // CreateFile adds an entry by name and size only, and it is listed just like the
                // one written with SetFile.
                index.CreateFile("empty", 4);
                // Rewind restarts the enumeration; GetNext then returns one name per call and null
                // after the last, which ends the loop.
                index.Rewind();
                List<string> names = new List<string>();
                for (string n = index.GetNext(); n != null; n = index.GetNext()) names.Add(n);
                // The names are sorted before comparing, so the order GetNext returns them in does
                // not matter.
                Assert.Equal(new[] { "calib.bin", "empty" }, names.OrderBy(n => n));
                Assert.Equal("geometry", Encoding.ASCII.GetString(index.GetFileData("calib.bin")));
                index.DeleteFile("empty");
                Assert.False(index.FileExists("empty"));

                device.EepromSet(DevDevice.EpromKeySerialNumber, new byte[] { 9, 8 });
                Assert.Equal(new byte[] { 9, 8 }, device.EepromGet(DevDevice.EpromKeySerialNumber));
                device.EepromRemove(DevDevice.EpromKeySerialNumber);
                // No value: the native size is negative and the array allocation throws (Mono: out of memory).
                Assert.ThrowsAny<SystemException>(() => device.EepromGet(DevDevice.EpromKeySerialNumber));
            }
        }

        [Fact]
        public void S12_CalibrationsWithMemoryAndFlash()
        {
            using (DevDevice device = OpenDevice())
            {
                // CalibrateSensor fills the sensor memory that SensorGetValues reads; the check
                // needs nonzero red and blue and equal green readings.
                device.CalibrateSensor();
                UInt16 r, g1, g2, b, swh, swl, sd;
                device.SensorGetValues(Resolution.Full, Light.Visible, out r, out g1, out g2, out b, out swh, out swl, out sd);
                Assert.True(r > 0 && g1 == g2 && b > 0);
                // The values are saved to flash, memory is overwritten with other text, and
                // reading flash back must restore the saved data, so "\n0 1 r " is only found if
                // FlashToMemory replaced "changed".
                device.SensorMemoryToFlash();
                device.SensorSetData("changed");
                device.SensorFlashToMemory();
                Assert.Contains("\n0 1 " + r + " ", device.SensorGetData());

                device.CalibrateColor(CalibrationFlag.AutoColorWhite);
                using (Bitmap white = device.ColorMemoryToBitmap(Resolution.Half, Light.Visible, CalibColor.White, LightConfig.Left))
                {
                    // The flash copy is compared with the memory bitmap by size only, after
                    // decoding the JPEG.
                    device.ColorMemoryToFlash(Resolution.Half, Light.Visible, CalibColor.White, LightConfig.Left, true);
                    byte[] jpeg = device.ColorFlashToJpeg(Resolution.Half, Light.Visible, CalibColor.White, LightConfig.Left, true);
                    using (Image img = Image.FromStream(new MemoryStream(jpeg)))
                        Assert.Equal(white.Size, img.Size);
                }

                device.CalibrateGeometry();
                GeoCalibData geo = device.GeometryGetCalibrationStruct();
                Assert.True(geo.Distortion.CenterX > 0 && geo.Distortion.CenterY > 0);
                // This is the same round trip as for the sensor: the flash copy taken here must
                // replace the offline calibration set next, so CenterX after FlashToMemory equals
                // the value measured before.
                device.GeometryMemoryToFlash(false);
                device.GeometrySetCalibration(DevDevice.GeometryCalibrateOfflineText("10 20 0.5"));
                device.GeometryFlashToMemory(false);
                Assert.Equal(geo.Distortion.CenterX, device.GeometryGetCalibrationStruct().Distortion.CenterX);
                Assert.Contains("CenterX=", device.GeometryGetCalibration());

                // These calls are only checked for not throwing.
                device.CalibrateFormat(CalibrationFlag.Visible);
                device.CalibrateSharpnessStart();
                device.CalibrateSharpnessStop();
            }
        }

        [Fact]
        public void S13_ImageWorkWithoutDevice()
        {
            using (DevDevice device = OpenDevice())
            {
                // The sample document under visible light, its rectangles from its description.
                string doc = Path.Combine(Environment.GetEnvironmentVariable("STUB_DEVICES"), "scan", "document");
                // d is the document rectangle and m the MRZ rectangle.
                int[] d = Rect(doc, "document"), m = Rect(doc, "mrz");
                // The resolution line is read from device.txt one folder up and is passed to
                // OcrOnMrz for both ppm arguments.
                int ppm = int.Parse(Value(Path.Combine(doc, "..", "device.txt"), "resolution"));
                // A unique folder per run means the count of two files below sees only what this
                // test logged.
                string log = Path.Combine(Path.GetTempPath(), "imagelog-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(log);
                using (Bitmap visible = new Bitmap(Path.Combine(doc, "visible.png")))
                using (Bitmap mrzImage = visible.Clone(new Rectangle(m[0], m[1], m[2], m[3]), visible.PixelFormat))
                {
                    // Logging is on only between Enable and Disable, which spans the detection and
                    // the clip; exactly two files must result.
                    DevDevice.ImageLogEnable(log);
                    // FindDocumentClipping must succeed before ClipDocument, which clips with what
                    // was found; the clip must have the width and height given in document.txt.
                    Assert.True(device.FindDocumentClipping(visible, Resolution.Full, false, 0, false));
                    using (Bitmap clip = device.ClipDocument(visible, true))
                        Assert.Equal(new Size(d[2], d[3]), clip.Size);
                    DevDevice.ImageLogDisable();
                    Assert.Equal(2, Directory.GetFiles(log).Length);

                    int angle;
                    // The lines of mrz.txt are joined with "\n", so the expected text has no
                    // trailing newline.
                    Assert.Equal(string.Join("\n", File.ReadAllLines(Path.Combine(doc, "mrz.txt"))), device.OcrOnMrz(mrzImage, 1, false, out angle, ppm, ppm));
                    Assert.Equal(0, angle);

                    // The expected CenterX is the document's horizontal middle in pixels: for x
                    // 100 and width 201 it is 100 + 200 / 2.0 = 200, written as "200.000000".
                    // Invariant culture keeps the decimal point independent of the machine's
                    // locale.
                    Assert.Contains("CenterX=" + (d[0] + (d[2] - 1) / 2.0).ToString("F6", System.Globalization.CultureInfo.InvariantCulture), DevDevice.GeometryCalibrateOffline(visible, DeviceGeneration.Icon2));
                    // Converting to RGB24 bytes and back with the MRZ width and height must leave
                    // a sample pixel unchanged.
                    Assert.Equal(mrzImage.GetPixel(5, 5), ExTools.Rgb24ToBitmap(ExTools.BitmapToRgb24(mrzImage), m[2], m[3]).GetPixel(5, 5));
                }
            }
        }

        [Fact]
        public void S14_ProximityAndDsmLogHandlers()
        {
            using (DevDevice device = OpenDevice())
            {
                List<int[]> samples = new List<int[]>();
                // The handler receives four ints, stored per call.
                device.SetProximityHandler((t, i, p, l) => samples.Add(new[] { t, i, p, l }));
                // SetProximity calls the handler exactly once before returning. The first two
                // values echo 40 and 250, followed by 0 and 300.
                device.SetProximity(true, 40, 250);
                Assert.Equal(new[] { 40, 250, 0, 300 }, samples.Single());

                List<string> lines = new List<string>();
                device.SetDsmLogHandler(lines.Add);
                // The collection runs after the log handler is registered and before it is
                // triggered, so the test checks that the handler still fires after the garbage
                // collector has run.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                device.CalibrateGeometry();
                // CalibrateGeometry must produce exactly one log line.
                Assert.Equal("CalibrateGeometry flags=0x108", lines.Single());
            }
        }

        [Fact]
        public void FileNotInIndexAndFailedDetection()
        {
            using (DevDevice device = OpenDevice())
            using (Bitmap blank = new Bitmap(60, 40))
            {
                // Formatting leaves the index empty, so "missing" cannot be found.
                device.FlashIndex.Format();
                // Reading an absent file throws ApiException with this message, while FileExists
                // just answers false.
                ApiException e = Assert.Throws<ApiException>(() => device.FlashIndex.GetFileData("missing"));
                Assert.Equal("File is not in the flash file index.", e.Message);
                Assert.False(device.FlashIndex.FileExists("missing"));

                // On a blank bitmap detection fails, and ClipDocument then returns null instead of
                // throwing.
                Assert.False(device.FindDocumentClipping(blank, Resolution.Full, false, 0, false));
                Assert.Null(device.ClipDocument(blank, true));
            }
        }
    }
}
