/*
 * Scans the sample document of a fresh device through Api and checks what comes back: settings
 * round trip, images clipped and encoded, document checks, MRZ text, barcodes and the magnetic
 * stripe. ScanAll plugs a device, turns on all three lights and scans, for tests that only read
 * results; the others set up Api themselves. Results belong to the last Scan until ResetScan drops
 * them, after which image and OCR calls throw. Files in the device's document folder decide what a
 * scan finds, so tests delete or rewrite them to reach the empty cases.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Calrefen.FullPage;
using Xunit;

namespace Tests.FullPage
{
    /// <summary>Jobs F9-F14 of Calrefen.FullPage: scanning the sample document through Api.</summary>
    public class ApiScanTests
    {
        /// <summary>
        /// Enabling Visible, Infrared and Ultraviolet makes every LightSource available to GetImage
        /// after the scan; the Default resolution gives 100 dpi images, as F10 shows.
        /// </summary>
        private static string ScanAll(ScanResolution resolution = ScanResolution.Default)
        {
            string dir = ApiDeviceTests.Plug();
            Api.SetScanSettings(new ScanSettings { Visible = ScanLightFlags.Use, Infrared = ScanLightFlags.Use, Ultraviolet = ScanLightFlags.Use, Resolution = resolution });
            Api.Scan();
            return dir;
        }

        /// <summary>
        /// Settings must read back as set, a scan must log its session id, light count and dpi, and
        /// removing or restoring the document folder must raise OnDocumentRemove and
        /// OnDocumentPresent.
        /// </summary>
        [Fact]
        public void F9_ScansWithTheSettingsAndReportsTheDocument()
        {
            string dir = ApiDeviceTests.Plug();
            var settings = new ScanSettings { Visible = ScanLightFlags.Use | ScanLightFlags.AmbientLightElimination, Resolution = ScanResolution.High, Flags = ScanFlags.ForceRawColors };
            Api.SetScanSettings(settings);
            ScanSettings read = Api.GetScanSettings();
            // Infrared was not set in the initializer, so it reads back as None.
            Assert.Equal(new object[] { settings.Visible, ScanLightFlags.None, ScanResolution.High, ScanFlags.ForceRawColors }, new object[] { read.Visible, read.Infrared, read.Resolution, read.Flags });
            Assert.True(Api.IsDocumentPresent());

            var lines = new List<string>();
            Api.SetLogging(lines.Add, LogLevel.Info);
            // The session id appears in brackets in the Scan log line; it is cleared in finally
            // along with logging so it does not carry into later tests.
            Api.SetSessionId("session-7");
            Api.SetExposureFactor(LightSource.Visible, 0.5);
            try
            {
                Api.Scan();
            }
            finally
            {
                Api.SetLogging(null, LogLevel.Off);
                Api.SetSessionId("");
            }
            // Only Visible was enabled, hence 1 light, and High resolution scans at 300 dpi.
            Assert.Contains(lines, l => l.EndsWith("Scan : [session-7] 1 light(s) at 300 dpi"));
            Bitmap image = Api.GetImage(LightSource.Visible, ImageClipping.Document);
            // At 300 dpi the document clip is 1011 by 639, three times the 337 by 213 that F10
            // gets at 100 dpi.
            Assert.Equal(new Size(1011, 639), image.Size);
            Assert.Equal(Color.FromArgb(117, 112, 100), image.GetPixel(500, 100));
            // Infrared was not scanned, so no image exists for it.
            Assert.Throws<PsaException>(() => Api.GetImage(LightSource.Infrared));
            Api.ResetScan();
            // ResetScan drops the last scan's images, so even Visible now throws.
            Assert.Throws<PsaException>(() => Api.GetImage(LightSource.Visible));

            int inserted = 0, removed = 0;
            // Each folder move below must raise exactly one of these events; WaitFor polls the
            // counters.
            EventHandler<EventArgs> onInsert = (s, e) => inserted++, onRemove = (s, e) => removed++;
            Api.OnDocumentPresent += onInsert;
            Api.OnDocumentRemove += onRemove;
            try
            {
                Directory.Move(Path.Combine(dir, "document"), Path.Combine(dir, "taken"));
                Assert.True(ApiDeviceTests.WaitFor(() => removed == 1));
                Assert.False(Api.IsDocumentPresent());
                // Zeroing inserted means only an event raised by the move back can satisfy the
                // wait below.
                inserted = 0;
                Directory.Move(Path.Combine(dir, "taken"), Path.Combine(dir, "document"));
                Assert.True(ApiDeviceTests.WaitFor(() => inserted == 1));
            }
            finally
            {
                Api.OnDocumentPresent -= onInsert;
                Api.OnDocumentRemove -= onRemove;
            }
        }

        /// <summary>
        /// A scan fails with Fail when the document folder is gone and with Device_NotConnected
        /// once disconnected, each message prefixed by Scan.
        /// </summary>
        [Fact]
        public void F9_ScanFailsWithoutDocumentOrConnection()
        {
            string dir = ApiDeviceTests.Plug();
            Directory.Delete(Path.Combine(dir, "document"), true);
            var e = Assert.Throws<PsaException>(() => Api.Scan());
            Assert.Equal(Result.Fail, e.Result);
            Assert.Equal("Scan: no document on the glass", e.Message);
            Api.DisconnectFromDevice();
            e = Assert.Throws<PsaException>(() => Api.Scan());
            Assert.Equal(Result.Device_NotConnected, e.Result);
            Assert.Equal("Scan: no device connected", e.Message);
        }

        /// <summary>
        /// Clipped images must match the full sample image, raw and encoded outputs must have the
        /// expected sizes, and the clipped shape and size must follow document.txt.
        /// </summary>
        [Fact]
        public void F10_GivesClippedImagesInEveryFormat()
        {
            string dir = ScanAll();
            int w, h;
            using (var sample = new Bitmap(Path.Combine(dir, "document", "visible.png")))
            using (Bitmap document = Api.GetImage(LightSource.Visible, ImageClipping.Document))
            {
                // At 100 dpi the Document clip is 337 by 213, taken at 80,70 of the full image, so
                // its pixel 30,60 is the sample's pixel 110,130.
                Assert.Equal(new Size(337, 213), document.Size);
                Assert.Equal(100, Math.Round(document.HorizontalResolution));
                Assert.Equal(sample.GetPixel(80 + 30, 70 + 60), document.GetPixel(30, 60));
            }
            // Raw has no header and 3 bytes per pixel, so the 80 by 100 Face clip is 24000 bytes;
            // w and h return the clip size.
            Assert.Equal(80 * 100 * 3, Api.GetImageBytes(LightSource.Visible, ImageOptimize.Best, ImageFileType.Raw, ImageClipping.Face, out w, out h).Length);
            Assert.Equal(new[] { 80, 100 }, new[] { w, h });
            // The PPM header P6, 321 60, 255 with its three newlines is exactly 14 ASCII
            // characters, the count compared here.
            Assert.StartsWith("P6\n321 60\n255\n", Encoding.ASCII.GetString(Api.GetImageBytes(LightSource.Infrared, ImageOptimize.None, ImageFileType.Ppm, ImageClipping.Mrz, out w, out h), 0, 14));
            // Bmp, Png and Jpeg all decode to the unclipped 504 by 354 size.
            foreach (ImageFileType type in new[] { ImageFileType.Bmp, ImageFileType.Png, ImageFileType.Jpeg })
                using (var decoded = new Bitmap(new MemoryStream(Api.GetImageBytes(LightSource.Ultraviolet, ImageOptimize.None, type, ImageClipping.None, out w, out h))))
                    Assert.Equal(new Size(504, 354), decoded.Size);

            // JpegQuality is global: quality 10 must give fewer bytes than 95 for the same image,
            // and it is set back to 80 afterwards.
            Api.JpegQuality = 10;
            int small = Api.GetImageBytes(LightSource.Visible, ImageOptimize.None, ImageFileType.Jpeg, ImageClipping.None, out w, out h).Length;
            Api.JpegQuality = 95;
            Assert.True(small < Api.GetImageBytes(LightSource.Visible, ImageOptimize.None, ImageFileType.Jpeg, ImageClipping.None, out w, out h).Length);
            Api.JpegQuality = 80;
            // 3937 pixels per metre is the 100 dpi read from the clipped image above.
            Assert.Equal(3937, Api.GetCurrentPixelPerMeter().X);
            Assert.Equal(DocumentShape.Id1, Api.GetClippedDocumentShape());
            Pair<double> mm = Api.GetClippedDocumentSizeMillimeters();
            // 337 by 213 pixels at 100 dpi is 85.6 by 54.1 mm, since 337 times 0.254 is 85.598 and
            // 213 times 0.254 is 54.102.
            Assert.Equal(new[] { 85.6, 54.1 }, new[] { Math.Round(mm.X, 1), Math.Round(mm.Y, 1) });

            // A crop of no known size has an unknown shape; without one there is no clipping.
            File.WriteAllText(Path.Combine(dir, "document", "document.txt"), "Document=0 0 200 200\n");
            // The rewritten document.txt takes effect without a new scan; a 200 by 200 crop
            // matches no known shape.
            Assert.Equal(DocumentShape.Unknown, Api.GetClippedDocumentShape());
            File.WriteAllText(Path.Combine(dir, "document", "document.txt"), "Dpi=100\n");
            Assert.Equal(DocumentShape.NoClippingFound, Api.GetClippedDocumentShape());
            // Without any clipping a Face clip cannot be made, so GetImage throws.
            Assert.Throws<PsaException>(() => Api.GetImage(LightSource.Visible, ImageClipping.Face));
        }

        /// <summary>
        /// Runs the document checks on an all-light scan; each expected value is what the sample
        /// document gives.
        /// </summary>
        [Fact]
        public void F11_ChecksTheDocument()
        {
            ScanAll();
            Assert.Equal(0.4, Api.EstimateDocumentMotion(LightSource.Visible));
            Assert.True(Api.CheckUvDullness());
            Assert.True(Api.CheckB900Ink());
            // Only the document and face tests are enabled: MRZ reports NotAvailable, and the
            // failed face test makes the overall result Fail although the document test succeeds.
            Api.UvDullnessTest.DocumentTestEnabled = true;
            Api.UvDullnessTest.FaceTestEnabled = true;
            Api.UvDullnessTest.Perform();
            Assert.Equal(new[] { UvDullTestResult.Success, UvDullTestResult.NotAvailable, UvDullTestResult.Fail, UvDullTestResult.Fail },
                new[] { Api.UvDullnessTest.DocumentTestResult, Api.UvDullnessTest.MrzTestResult, Api.UvDullnessTest.FaceTestResult, Api.UvDullnessTest.OverallResult });
            // Artifacts can be estimated only after AmbientLightAnalyze has run.
            Assert.Throws<PsaException>(() => Api.AmbientLightEstimateArtifacts());
            Api.AmbientLightAnalyze(ScanResolution.Low, LightSource.Visible);
            Assert.Equal(12, Api.AmbientLightEstimateArtifacts());

            // The thumbnail is half the Default image in each direction, 252 by 177 at 50 dpi;
            // with exposure factor 2 its centre pixel reads pure white while the corner reads
            // 40,40,40.
            Api.ThumbnailSetExposureFactor(2);
            using (Bitmap thumb = Api.ThumbnailRequest())
            {
                Assert.Equal(new Size(252, 177), thumb.Size);
                Assert.Equal(50, Math.Round(thumb.HorizontalResolution));
                Assert.Equal(Color.FromArgb(255, 255, 255), thumb.GetPixel(150, 100));
                Assert.Equal(Color.FromArgb(40, 40, 40), thumb.GetPixel(5, 5));
            }
            Assert.Equal(7, Api.ThumbnailAmbientEstimateArtifacts());

            // A Visible-only rescan replaces the earlier results, so CheckB900Ink, which needs the
            // ultraviolet image, now fails.
            Api.SetScanSettings(new ScanSettings { Visible = ScanLightFlags.Use });
            Api.Scan();
            Assert.Equal("CheckB900Ink: no ultraviolet image scanned", Assert.Throws<PsaException>(() => Api.CheckB900Ink()).Message);
        }

        [Fact]
        public void F12_ReadsTheMrz()
        {
            // The MRZ text of mrz.txt must be raised once through OnOcr during Scan and returned
            // by both GetOcrDevice and GetOcrPc.
            string dir = ApiDeviceTests.Plug();
            // TrimEnd removes trailing whitespace from the file, which the reported MRZ does not
            // include.
            string mrz = File.ReadAllText(Path.Combine(dir, "document", "mrz.txt")).TrimEnd();
            var read = new List<string>();
            EventHandler<OcrEventArgs> handler = (s, e) => read.Add(e.Data);
            Api.OnOcr += handler;
            try
            {
                Api.Scan();
            }
            finally
            {
                Api.OnOcr -= handler;
            }
            Assert.Equal(new[] { mrz }, read);
            Assert.Equal(mrz, Api.GetOcrDevice());
            Assert.Equal(mrz, Api.GetOcrPc());

            // Without mrz.txt a scan still succeeds and GetOcrDevice returns null; only after
            // ResetScan does it throw, naming ReadOcrDevice.
            File.Delete(Path.Combine(dir, "document", "mrz.txt"));
            Api.Scan();
            Assert.Null(Api.GetOcrDevice());
            Api.ResetScan();
            Assert.Equal("ReadOcrDevice: no scan", Assert.Throws<PsaException>(() => Api.GetOcrDevice()).Message);
        }

        [Fact]
        public void F13_QueuesBarcodes()
        {
            ApiDeviceTests.Plug();
            // Drains any barcodes still queued so that the queue starts empty before the size is
            // set.
            while (Api.GetBarcode() != null) { }
            // With room for one entry only the first barcode is queued: GetBarcode returns it once
            // and then null, while GetBarcodePc still gives it.
            Api.SetBarcodeQueueSize(1);
            Api.Scan();
            Assert.Equal("D231458907", Encoding.ASCII.GetString(Api.GetBarcode()));
            Assert.Null(Api.GetBarcode());
            Assert.Equal("D231458907", Encoding.ASCII.GetString(Api.GetBarcodePc()));

            Api.SetBarcodeQueueSize(10);
            var read = new List<string>();
            EventHandler<BarcodeEventArgs> handler = (s, e) => read.Add(Encoding.ASCII.GetString(e.Data));
            Api.OnBarcode += handler;
            try
            {
                Api.Scan();
            }
            finally
            {
                Api.OnBarcode -= handler;
            }
            // With a queue of ten, OnBarcode raises both barcodes in scan order.
            Assert.Equal(new[] { "D231458907", "ERIKSSON ANNA MARIA 19740812" }, read);
            // A queue size of zero is refused.
            Assert.Throws<PsaException>(() => Api.SetBarcodeQueueSize(0));
        }

        [Fact]
        public void F14_ReadsTheStripe()
        {
            // The stripe text of stripe.txt, trailing whitespace trimmed, must be raised once
            // through OnMsr and returned by GetMsr as ASCII bytes.
            string dir = ApiDeviceTests.Plug();
            string stripe = File.ReadAllText(Path.Combine(dir, "document", "stripe.txt")).TrimEnd();
            var read = new List<string>();
            EventHandler<MsrEventArgs> handler = (s, e) => read.Add(Encoding.ASCII.GetString(e.Data));
            Api.OnMsr += handler;
            try
            {
                Api.Scan();
            }
            finally
            {
                Api.OnMsr -= handler;
            }
            Assert.Equal(new[] { stripe }, read);
            Assert.Equal(stripe, Encoding.ASCII.GetString(Api.GetMsr()));

            // Without stripe.txt a scan still succeeds and GetMsr returns null instead of
            // throwing.
            File.Delete(Path.Combine(dir, "document", "stripe.txt"));
            Api.Scan();
            Assert.Null(Api.GetMsr());
        }
    }
}
