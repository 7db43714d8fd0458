/*
 * Tests the event-driven Device. Each test gets a new instance of the class, so the device
 * directory is freshly reset and a new Device records its state changes, and xUnit disposes it
 * afterwards. Operations are started on the device, and their results arrive as events only after
 * Pump drains the runtime queue, so most checks follow a Pump. Deleting or moving folders under
 * the returned root is how unplugging and taking the document off the glass are triggered. The
 * tests cover state, document and MRZ events, snapshots with their images and measurements,
 * feedback settings, persistent memory, firmware updates, licences, and the error on a closed
 * device.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Calrefen.Scan;
using Tests.Common;
using Xunit;

namespace Tests.Scan
{
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// Field initializers run in declaration order, so the directory is reset before the Device
        /// below is constructed.
        /// </summary>
        readonly string root = StubDevices.Fresh();
        readonly List<CommState> states = new List<CommState>();
        readonly Device device = new Device(null);

        string Doc { get { return Path.Combine(root, "scan", "document"); } }

        public DeviceTests()
        {
            // Every state change is appended, which lets tests compare whole sequences such as
            // Pending then Good.
            device.RaiseStateEvent += (s, e) => states.Add(e.State);
        }

        public void Dispose()
        {
            device.Dispose();
        }

        /// <summary>
        /// Handles events until HandleNextEvent reports that none was handled.
        /// </summary>
        static void Pump()
        {
            while (Runtime.HandleNextEvent(50)) { }
        }

        /// <summary>
        /// Open only starts connecting; pumping is needed to receive Pending and Good.
        /// </summary>
        void Open()
        {
            device.Open();
            Pump();
        }

        [Fact]
        public void OpenCloseAndUnplugRaiseStateEvents()
        {
            Open();
            Assert.Equal(new[] { CommState.Pending, CommState.Good }, states.ToArray());
            Assert.True(device.Plugged);
            Assert.Equal("0001-2345", device.Properties["SerialNumber"]);
            device.Close();
            Pump();
            Assert.Equal(CommState.Closed, states.Last());

            Open();
            // Deleting the scan folder makes the next pump report Unplugged and Plugged false.
            Directory.Delete(Path.Combine(root, "scan"), true);
            Pump();
            Assert.Equal(CommState.Unplugged, states.Last());
            Assert.False(device.Plugged);

            // Disposed (twice), a device is no longer held by the runtime.
            WeakReference disposed = null;
            // The device is created and released on another thread so that no local in this method
            // keeps it reachable. After Join and a full collection, the weak reference can only be
            // alive if the runtime still holds the device. Disposing twice must not throw.
            Thread thread = new Thread(() =>
            {
                Device other = new Device(null);
                other.Open();
                other.Dispose();
                other.Dispose();
                disposed = new WeakReference(other);
            });
            thread.Start();
            thread.Join();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.False(disposed.IsAlive);
        }

        [Fact]
        public void OtherIdentifierIsNotPluggedIn()
        {
            // An identifier other than the connected one ends in Unplugged rather than Good.
            using (Device other = new Device("SCAN-9999"))
            {
                other.Open();
                Pump();
                Assert.Equal(CommState.Unplugged, other.State);
            }
        }

        [Fact]
        public void DocumentEventsFollowTheGlass()
        {
            List<bool> docs = new List<bool>();
            device.RaiseDocumentEvent += (s, e) => docs.Add(e.Present);
            Open();
            // Moving the document folder away and back, with a pump after each move, gives absent
            // then present; the first true comes from the document already there on Open.
            Directory.Move(Doc, Doc + ".off");
            Pump();
            Directory.Move(Doc + ".off", Doc);
            Pump();
            Assert.Equal(new[] { true, false, true }, docs);
        }

        [Fact]
        public void MrzOnArrivalAndOnRequest()
        {
            // The file ends in newline characters that the event text does not carry, so they are
            // trimmed.
            string mrz = File.ReadAllText(Path.Combine(Doc, "mrz.txt")).TrimEnd('\n');
            List<string> got = new List<string>();
            device.RaiseMrzEvent += (s, e) => got.Add(e.Mrz);
            device.SetSessionId("session-1");
            // With a session id set, an MRZ event arrives during Open's pump without any request.
            Open();
            Assert.Equal(new[] { mrz }, got);

            // With on-request events off, RequestMrz raises nothing; turning them on makes the
            // next request raise one.
            device.MrzOnRequestEventsEnabled = false;
            device.RequestMrz();
            Pump();
            Assert.Single(got);
            device.MrzOnRequestEventsEnabled = true;
            device.RequestMrz();
            Pump();
            Assert.Equal(2, got.Count);
        }

        [Fact]
        public void MrzAutoTriggerOffAndOnMrzRaw()
        {
            List<string> got = new List<string>();
            device.RaiseMrzEvent += (s, e) => got.Add(e.Mrz);
            // Turning the auto trigger off before Open suppresses the MRZ event on arrival.
            device.MrzAutoTriggerEnabled = false;
            device.SetSessionId("session-1");
            Open();
            Assert.Empty(got);

            using (Device raw = new Device(null))
            {
                string text = null;
                // A second Device with OnMrzRaw set receives the text of a requested read through
                // that callback.
                raw.OnMrzRaw = m => text = m;
                raw.Open();
                raw.RequestMrz();
                Pump();
                Assert.StartsWith("P<UTO", text);
            }
        }

        [Fact]
        public void SnapshotGivesImagesClippingsAndCompletion()
        {
            List<SnapshotEventArgs> shots = new List<SnapshotEventArgs>();
            int completed = 0;
            device.RaiseSnapshotEvent += (s, e) => shots.Add(e);
            device.RaiseSnapshotCompletedEvent += (s, e) => completed++;
            Open();
            // Each light has its own settings; both SetClipping calls on Visible take effect,
            // since the document and the MRZ region are both clipped below.
            Snapshot snap = device.Snapshot;
            snap.Visible.Enabled = true;
            snap.Visible.SetClipping(Clipping.Document);
            snap.Visible.SetClipping(Clipping.MrzRegion);
            snap.Ultraviolet.Enabled = true;
            snap.Ultraviolet.Flags = ScanFlags.CheckUvReaction | ScanFlags.Gray;
            snap.Infrared.Enabled = true;
            snap.Infrared.Flags = ScanFlags.CaptureBarcode;
            snap.Resolution = Resolution.Half;
            snap.ImageFormat = ImageFormat.Png;
            // Perform only starts the snapshot; the images come as events during Pump, followed by
            // one completion event.
            snap.Perform();
            Pump();

            Assert.Equal(1, completed);
            // Events arrive in the order infrared, visible, ultraviolet, whatever order the lights
            // were enabled in.
            Assert.Equal(new[] { Light.Infrared, Light.Visible, Light.Ultraviolet }, shots.Select(s => s.Light).ToArray());
            SnapshotEventArgs vis = shots[1];
            Assert.True(vis.IsDocumentClipped);
            Assert.Equal(738, vis.ClippedDocument.Width);
            Assert.Equal(519, vis.Bitmap.Height);
            Assert.Equal(840, vis.FullPane.Width);
            Assert.Equal(5905, vis.ScanResolution.X);
            // Precision 0 compares the millimetre width after rounding both values to whole
            // numbers.
            Assert.Equal(125.0, vis.GetClippedMillimeters(Clipping.Document).X, 0);
            Assert.Equal(DocumentShape.Id3, vis.DocumentShape);
            Assert.Equal(new System.Drawing.Rectangle(60, 450, 720, 93), vis.MrzRegionCoordinates);
            Assert.NotNull(vis.ClippedMrzRegion);
            Assert.Null(vis.ClippedFace);
            // UV reactions are only reported on the ultraviolet image: Unknown on the visible one,
            // Dull for the whole UV image and Bright in its MRZ area.
            Assert.Equal(UvReaction.Unknown, vis.UvReaction);
            Assert.Equal(UvReaction.Dull, shots[2].UvReaction);
            Assert.Equal(UvReaction.Bright, shots[2].UvReactionMrz);
            // The barcode is read on the infrared image, which asked for CaptureBarcode; the
            // visible image has none.
            Assert.True(shots[0].HasInfraredInk);
            Assert.Equal("L898902C36", System.Text.Encoding.ASCII.GetString(shots[0].Barcodes.Single()));
            Assert.Empty(vis.Barcodes);

            shots.Clear();
            // After Reset, a Perform raises no image events but still raises one completion.
            snap.Reset();
            snap.Perform();
            Pump();
            Assert.Empty(shots);
            Assert.Equal(2, completed);
        }

        [Fact]
        public void SnapshotInJpegAndWithoutDocument()
        {
            SnapshotEventArgs shot = null;
            device.RaiseSnapshotEvent += (s, e) => shot = e;
            Open();
            device.Snapshot.Visible.Enabled = true;
            device.Snapshot.ImageFormat = ImageFormat.Jpeg;
            device.Snapshot.JpegQuality = 50;
            device.Snapshot.Perform();
            Pump();
            // With no Resolution set, the bitmap is 1680 wide, twice the 840 of the
            // Half-resolution pane above; with no clipping requested, the clipped document has
            // zero width.
            Assert.Equal(1680, shot.Bitmap.Width);
            Assert.Equal(0, shot.GetClippedDimensions(Clipping.Document).X);

            // Once the document folder is gone and the change is pumped, Perform throws
            // immediately with this message.
            Directory.Delete(Doc, true);
            Pump();
            ApiException e = Assert.Throws<ApiException>(() => device.Snapshot.Perform());
            Assert.Equal("No document present", e.Message);
        }

        [Fact]
        public void FeedbackSettingsAreKept()
        {
            List<string> log = new List<string>();
            // The handler is kept in a variable so the same delegate can be removed after Perform.
            LogEventHandler h = (s, e) => log.Add(e.Message);
            Open();
            Buzzer buzzer = device.Feedback.Buzzer;
            buzzer.Volume = 80;
            // A 25 % duty cycle splits the 200 ms buzz into HighTime 50 and LowTime 150, as the
            // log line also shows.
            buzzer.DutyCycle = 25;
            device.Feedback.Led.Color = Color.Blue;
            Assert.Equal(80, buzzer.Volume);
            Assert.Equal(50, buzzer.HighTime);
            Assert.Equal(150, buzzer.LowTime);
            // Info level must be allowed for Perform's log lines to be raised.
            Runtime.MaxLogLevel = LogLevel.Info;
            Runtime.RaiseLogEvent += h;
            device.Feedback.Perform();
            Runtime.RaiseLogEvent -= h;
            Assert.Contains("LED color 4 for 500 ms (250/250 ms, usage 0)", log);
            Assert.Contains("Buzzer volume 80 at 2000 Hz for 200 ms (50/150 ms)", log);
            // Reset restores volume 50 and a green LED.
            device.Feedback.Reset();
            Assert.Equal(50, buzzer.Volume);
            Assert.Equal(Color.Green, device.Feedback.Led.Color);
        }

        [Fact]
        public void PersistentMemoryReadWrite()
        {
            Open();
            // The store holds 256 bytes. Writing three bytes at 200 and reading from 199 shows the
            // untouched 0 before them. Reading 10 bytes from 250 would end at 260, past 256, so it
            // fails with InvalidArgument.
            Assert.Equal(256, device.PersistentGetSize());
            device.PersistentSetData(new byte[] { 1, 2, 3 }, 200, 3);
            Assert.Equal(new byte[] { 0, 1, 2, 3 }, device.PersistentGetData(199, 4));
            ApiException e = Assert.Throws<ApiException>(() => device.PersistentGetData(250, 10));
            Assert.Equal(Result.InvalidArgument, e.Result);
        }

        [Fact]
        public void FirmwareUpdateProgressAbortAndReboot()
        {
            List<ProgressEventArgs> steps = new List<ProgressEventArgs>();
            device.RaiseProgressEvent += (s, e) => steps.Add(e);
            Open();
            // Progress arrives as events during Pump: steps 1, 2 and 3 of 3, the last with
            // Success, after which Runtime.ProgressMessage holds the final message.
            device.UpdateFirmware(new byte[3000]);
            Pump();
            Assert.Equal(new[] { 1, 2, 3 }, steps.Select(p => p.CurrentStep));
            Assert.Equal(3, steps[2].MaximumStep);
            Assert.Equal(Result.Success, steps[2].Result);
            Assert.Equal("Firmware updated", Runtime.ProgressMessage);

            steps.Clear();
            device.UpdateFirmware(new byte[5000]);
            // One event is handled before the abort, so only the first progress step, still
            // Pending, is seen.
            Runtime.HandleNextEvent(50);
            device.AbortLongTermOperation();
            Pump();
            Assert.Single(steps);
            Assert.Equal(Result.Pending, steps[0].Result);

            states.Clear();
            // Reboot passes through Pending again before returning to Good.
            device.Reboot();
            Pump();
            Assert.Equal(new[] { CommState.Pending, CommState.Good }, states.ToArray());
        }

        [Fact]
        public void LicencesStoreRetrieveRemove()
        {
            Guid id = Guid.NewGuid();
            // The licence text carries its own Guid, by which Exists, Retrieve and Remove find it;
            // Store rejects text without one.
            string json = "{\"Guid\": \"" + id + "\", \"Article\": \"MRZ\"}";
            Open();
            device.License.Store(json);
            Assert.True(device.License.Exists(id));
            Assert.Equal(json, device.License.Retrieve(id));
            Assert.Contains(id, device.License.Guids);
            device.License.Remove(id);
            Assert.False(device.License.Exists(id));
            ApiException e = Assert.Throws<ApiException>(() => device.License.Retrieve(id));
            Assert.Equal("License not found on the device", e.Message);
            Assert.Throws<ApiException>(() => device.License.Store("{\"Article\": \"MRZ\"}"));
        }

        [Fact]
        public void CallOnClosedDeviceRaisesLibraryMessage()
        {
            // Open was never called, so the state is still Closed, and the message names that
            // state.
            ApiException e = Assert.Throws<ApiException>(() => device.RequestMrz());
            Assert.Equal(Result.DeviceNotGood, e.Result);
            Assert.Equal("Device is not connected (state Closed)", e.Message);
        }
    }
}
