/*
 * Runs the full-page API once on the console, from connect to disconnect. Every step is a static
 * Api call in a fixed sequence, and a PsaException from any of them skips the remaining steps and
 * ends the run with exit code 1 after printing its result and message.
 */
namespace FullPageExample
{
    using System;
    using System.IO;
    using System.Text;
    using Calrefen.FullPage;

    /// <summary>
    /// Connects a page scanner, prints its information and clock, stores and lists a licence, scans
    /// the document on the glass (clipped document saved as document.png; MRZ, barcodes and stripe
    /// printed) and disconnects.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            try
            {
                Api.ConnectToDevice();

                ApiInfo api = Api.GetApiInfo();
                Console.WriteLine("API {0}.{1}, library {2} of {3} {4}", api.ApiVersion, api.ApiNumber, api.DllVersion, api.DllCompileDate, api.DllCompileTime);
                DeviceInfo device = Api.GetDeviceInfo();
                Console.WriteLine("Device {0:X4}:{1:X4}, firmware {2} ({3}) of {4} {5}", device.Vid, device.Pid, device.Version, device.Number, device.CompileDate, device.CompileTime);
                Console.WriteLine("Serial number {0}, features {1}", Api.GetProperty(PropertyKey.DeviceSerialNumber, "?"), device.Features);
                Console.WriteLine("Battery {0} %", Api.GetBatteryChargeLevel());

                // Sets a fixed time and reads the clock straight back, so the printed reading
                // shows what the device kept.
                Api.SetRealTimeClock(new DateTime(2027, 1, 2, 3, 4, 5));
                Console.WriteLine("Clock set to 2027-01-02 03:04:05, reads {0:yyyy-MM-dd HH:mm:ss}", Api.GetRealTimeClock());

                // The licence text is JSON built around a Guid that is new on each run. The loop
                // then prints every Guid the store reports, with its retrieved text.
                Api.License.Store("{\"Guid\":\"" + Guid.NewGuid() + "\",\"ArticleName\":\"Example\"}");
                foreach (Guid guid in Api.License.Guids)
                    Console.WriteLine("Licence {0}: {1}", guid, Api.License.Retrieve(guid));

                Api.SetScanSettings(new ScanSettings { Visible = ScanLightFlags.Use, Infrared = ScanLightFlags.Use, Ultraviolet = ScanLightFlags.Use });
                Api.Scan();
                int width, height;
                // The bytes are already a PNG file, as ImageFileType.Png asks, so they are written
                // to disk unchanged.
                File.WriteAllBytes("document.png", Api.GetImageBytes(LightSource.Visible, ImageOptimize.None, ImageFileType.Png, ImageClipping.Document, out width, out height));
                Console.WriteLine("Saved document.png, {0}, {1:F1} x {2:F1} mm", Api.GetClippedDocumentShape(), Api.GetClippedDocumentSizeMillimeters().X, Api.GetClippedDocumentSizeMillimeters().Y);
                Console.WriteLine("MRZ:\n{0}", Api.GetOcrDevice());
                byte[] barcode;
                // Each GetBarcode call returns the next barcode, and null ends the loop. With two
                // barcodes on the page, two lines print and the third call stops it.
                while ((barcode = Api.GetBarcode()) != null)
                    Console.WriteLine("Barcode: {0}", Encoding.ASCII.GetString(barcode));
                byte[] stripe = Api.GetMsr();
                Console.WriteLine("Stripe:\n{0}", stripe == null ? "(none)" : Encoding.ASCII.GetString(stripe));

                Api.DisconnectFromDevice();
                return 0;
            }
            catch (PsaException e)
            {
                Console.Error.WriteLine("{0}: {1}", e.Result, e.Message);
                return 1;
            }
        }
    }
}
