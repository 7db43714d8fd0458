using System;
using System.IO;
using SolreRel.SDK.NETStandard2_0.Activation;
using SolreRel.SDK.NETStandard2_0.Devices;

/// <summary>
/// Connects the first SolreRel scanner plugged in, scans both sides of the document under every
/// light, saves the images and the magnetic stripe to a folder (first argument, default "scans")
/// and hands that folder to the processing part.
/// </summary>
partial class Program
{
    static int Main(string[] args)
    {
        string outDir = Path.GetFullPath(args.Length > 0 ? args[0] : "scans");
        Directory.CreateDirectory(outDir);
        Console.WriteLine("Licence: " + new NS20_CActivation().NS20_GetStatus());

        var devices = new NS20_CDevices(IntPtr.Zero);
        if (devices.ConnectDevice(EScanDevice.AutoDetect) == Constants.DeviceConnectionFail)
        {
            Console.Error.WriteLine("No scanner is plugged in.");
            return 1;
        }
        Console.WriteLine($"{devices.GetDeviceName()}, firmware {devices.GetFirmwareVersion()}, serial {devices.GetSerialNumber()}");

        var request = new SScanRequest { FrontVisible = true, FrontIR = true, FrontUV = true, BackVisible = true, BackIR = true, BackUV = true, ImageFormat = "png" };
        var results = new SScanResults();
        int status = devices.ScanCardEx(ref request, ref results);
        if (status != 0)
        {
            Console.Error.WriteLine("Scan failed: " + status);
            devices.DisconnectDevice();
            return 2;
        }
        Save(outDir, "front.png", results.FrontImage);
        Save(outDir, "front_ir.png", results.FrontIRImage);
        Save(outDir, "front_uv.png", results.FrontUVImage);
        Save(outDir, "back.png", results.BackImage);
        Save(outDir, "back_ir.png", results.BackIRImage);
        Save(outDir, "back_uv.png", results.BackUVImage);
        SMagneticStripeData stripe = devices.GetMagneticStripeData();
        File.WriteAllLines(Path.Combine(outDir, "stripe.txt"), new[] { stripe.Track1, stripe.Track2, stripe.Track3 });
        devices.DisconnectDevice();
        Console.WriteLine("Saved to " + outDir);

        Process(outDir);
        return 0;
    }

    static void Save(string dir, string name, byte[] image)
    {
        if (image == null) return;
        File.WriteAllBytes(Path.Combine(dir, name), image);
        Console.WriteLine($"  {name} ({image.Length} bytes)");
    }

    /// <summary>Runs the processing jobs on the saved images (Processing.cs).</summary>
    static partial void Process(string outDir);
}
