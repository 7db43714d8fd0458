/*
 * Drives the scanner through events. Handlers are attached first, and each Runtime.HandleNextEvent
 * loop runs them until the call returns false: once after Open, once after Perform and once after
 * Close. The snapshot handler saves the image and sets saved, which alone decides whether the exit
 * code is 0.
 */
namespace ScanExample
{
    using System;
    using System.Drawing.Imaging;
    using Calrefen.Scan;

    /// <summary>
    /// Opens the document scanner, pumps its events (state, document, MRZ), takes a snapshot under
    /// visible light and saves the clipped document (document.png, or the file named on the command
    /// line).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : "document.png";
            bool saved = false;
            try
            {
                using (Device device = new Device(null))
                {
                    device.RaiseStateEvent += (s, e) => Console.WriteLine("State: {0}", e.State);
                    device.RaiseDocumentEvent += (s, e) => Console.WriteLine("Document present: {0}", e.Present);
                    device.RaiseMrzEvent += (s, e) => Console.WriteLine("MRZ:\n{0}", e.Mrz);
                    device.RaiseSnapshotEvent += (s, e) =>
                    {
                        // A snapshot without a clipped document is skipped, so saved stays false
                        // and the run ends with 1.
                        if (e.ClippedDocument == null) return;
                        e.ClippedDocument.Save(file, ImageFormat.Png);
                        Console.WriteLine("{0} light: document {1}x{2} px ({3:0}x{4:0} mm, {5}) saved to {6}", e.Light,
                            e.ClippedDocument.Width, e.ClippedDocument.Height, e.GetClippedMillimeters(Clipping.Document).X,
                            e.GetClippedMillimeters(Clipping.Document).Y, e.DocumentShape, file);
                        saved = true;
                    };
                    device.RaiseSnapshotCompletedEvent += (s, e) => Console.WriteLine("Snapshot completed");
                    device.SetSessionId("scan-example");
                    device.Open();
                    // The events raised by Open are handled before State is read, so the check
                    // comes after their handlers have run.
                    while (Runtime.HandleNextEvent(200)) { }
                    if (device.State != CommState.Good)
                    {
                        Console.WriteLine("No scanner plugged in (set STUB_DEVICES).");
                        return 1;
                    }
                    Console.WriteLine("Serial number {0}, firmware {1}", device.Properties["SerialNumber"], device.Properties["FirmwareVersion"]);

                    // Visible light is enabled with document clipping, which is the clipping the
                    // handler reads back as millimetres.
                    device.Snapshot.Visible.Enabled = true;
                    device.Snapshot.Visible.SetClipping(Clipping.Document);
                    device.Snapshot.ImageFormat = ImageFormat.Png;
                    device.Snapshot.Perform();
                    // The snapshot handler runs inside this loop, so saved is set before Close is
                    // called.
                    while (Runtime.HandleNextEvent(200)) { }
                    device.Close();
                    // Close's events are pumped before Dispose ends the using block.
                    while (Runtime.HandleNextEvent(200)) { }
                }
            }
            catch (ApiException e)
            {
                Console.WriteLine("Error {0}: {1}", e.Result, e.Message);
                return 1;
            }
            return saved ? 0 : 1;
        }
    }
}
