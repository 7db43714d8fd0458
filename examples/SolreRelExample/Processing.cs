/*
 * Runs each SDK reader over the files Main saved to outDir: front.png, back.png, stripe.txt and
 * front_uv.png. OCR and the barcode and stripe parsers each print their own fields. The two
 * document infos, barcode fields and stripe fields then all feed the authentication call. Last
 * comes the ultraviolet check on the raw front UV bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SolreRel.SDK.NETStandard2_0.Authentication;
using SolreRel.SDK.NETStandard2_0.Barcode;
using SolreRel.SDK.NETStandard2_0.Devices;
using SolreRel.SDK.NETStandard2_0.Document;
using SolreRel.SDK.NETStandard2_0.ImageAuthentication;
using SolreRel.SDK.NETStandard2_0.Magnetic;
using SolreRel.SDK.NETStandard2_0.OCR;

partial class Program
{
    /// <summary>
    /// Reads the saved document: OCR with its MRZ fields, the barcode and stripe fields, the nine
    /// authentication checks over them and the ultraviolet test of the front.
    /// </summary>
    static partial void Process(string outDir)
    {
        string front = Path.Combine(outDir, "front.png"), back = Path.Combine(outDir, "back.png");
        // A fresh device object that is never connected; every call below is given file paths or
        // bytes.
        var devices = new NS20_CDevices(IntPtr.Zero);

        var ocr = new CNS20_OCR(devices).ProcessImage(front, back, barcodeEnable: EBarcodeProcessMode.EOn);
        Console.WriteLine($"OCR: {ocr.CardType}, {ocr.Country} ({ocr.IssuingState}), classification {ocr.DocumentClassification}");
        // The ?? stands in an empty list when OCR returns no field list.
        foreach (var f in ocr.mFields ?? new List<SOCRField>())
            Console.WriteLine($"  {f.Label} = {f.Text.Replace("\n", " / ")} [{f.FieldBinarySource}, {f.Side}, score {f.Score:0.00}]");

        var document = new NS20_CDocument(devices);
        // Each side is read on its own call, with the other path null, so authentication receives
        // separate front and back infos.
        SDocumentInfo frontInfo = Read(document, front, null), backInfo = Read(document, null, back);

        var barcode = new List<SBarcodeField>();
        Console.WriteLine("Barcode:");
        // A negative result means no barcode was read; the list stays empty and the loop below
        // prints nothing.
        if (new NS20_CBarcode(devices).GetBarcodeFields(back, ref barcode) < 0) Console.WriteLine("  none found");
        foreach (var f in barcode) Console.WriteLine($"  {f.Title} = {f.Value}");

        // Main always writes three lines, even for a null track, so indexes 0 to 2 exist. A
        // shorter file throws here.
        string[] tracks = File.ReadAllLines(Path.Combine(outDir, "stripe.txt"));
        var track = new SMagneticStripeData { Track1 = tracks[0], Track2 = tracks[1], Track3 = tracks[2] };
        List<SMagneticField> stripe = new NS20_CMagnetic(devices).ParseMagStripe(track);
        Console.WriteLine("Stripe:");
        foreach (var f in stripe) Console.WriteLine($"  {f.Title} = {f.Value}");

        var results = new List<SAuthenticationResults>();
        bool passed = new NS20_CAuthentication(devices, document).AuthenticateDocument(ref frontInfo, ref backInfo, ref barcode, ref stripe, ref results);
        Console.WriteLine("Authentication: " + (passed ? "passed" : "not passed"));
        foreach (var r in results) Console.WriteLine($"  {r.Title}: {r.Value} ({r.Parameters})");

        byte[] uv = File.ReadAllBytes(Path.Combine(outDir, "front_uv.png"));
        var u = new NS20_CImageAuthentication(devices).DetectUltraviolet("", EDocumentImageSide.Front, ref uv);
        Console.WriteLine($"Ultraviolet: found {u.IsUltravioletFound}, confidence {u.Confidence:0.00}");
    }

    static SDocumentInfo Read(NS20_CDocument document, string front, string back)
    {
        var request = new SProcessDocumentInfo();
        // Resets the request before the two paths are set, so the fields not set here keep their
        // reset values.
        request.ResetStruct();
        request.FrontImage = front;
        request.BackImage = back;
        var info = new SDocumentInfo();
        // The angle result is not used; only the document info is returned.
        int angle = 0;
        document.ProcessDocument(ref request, ref info, ref angle);
        return info;
    }
}
