using System;
using System.Drawing;
using System.Collections.Generic;

namespace Calrefen.Scan
{
    /// <summary>
    /// Event delegate for <see cref="SnapshotHandler"/>.
    /// </summary>
    public class SnapshotEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor fills in the pixel size for every defined Clipping value.
        /// </summary>
        private Dictionary<Clipping, Pair<int>> clippedDimensions = new Dictionary<Clipping, Pair<int>>();
        /// <summary>
        /// The size in millimetres is filled alongside the pixel size for each clipping.
        /// </summary>
        private Dictionary<Clipping, Pair<double>> clippedMillimeters = new Dictionary<Clipping, Pair<double>>();
        
        /// <summary>
        /// Light, the snapshot was made with.
        /// </summary>
        public readonly Light Light;
        /// <summary>
        /// Image of full scan pane.
        /// </summary>
        /// <value>A Bitmap (GDI+) containing full pane scan image, <c>null</c> if not present.</value>
        public Bitmap FullPane;
        /// <summary>
        /// Resolution saved for quickly scale calculations.
        /// </summary>
        public Pair<int> ScanResolution;
        /// <summary>
        /// Image of document clipped scan pane.
        /// </summary>
        /// <value>A Bitmap (GDI+) containing document clipped scan image, <c>null</c> if not present.</value>
        public Bitmap ClippedDocument;
        /// <summary>
        /// Image of face clipped scan pane.
        /// </summary>
        /// <value>A Bitmap (GDI+) containing face clipped scan image, <c>null</c> if not present.</value>
        public Bitmap ClippedFace;
        /// <summary>
        /// Image of MRZ region clipped scan pane.
        /// </summary>
        /// <value>A Bitmap (GDI+) containing MRZ clipped scan image, <c>null</c> if not present.</value>
        public Bitmap ClippedMrzRegion;
        /// <value><c>true</c> if document is clipped.</value>
        public readonly bool IsDocumentClipped;
        /// <summary>
        /// Scan result of all processed reliability tests and algorithms.
        /// </summary>
        public readonly Result Result;
        /// <summary>
        /// Last motion value.
        /// </summary>
        public readonly double Motion;
        /// <summary>
        /// UV reaction of document.
        /// </summary>
        public readonly UvReaction UvReaction;
        /// <summary>
        /// UV reaction of document test pane (<paramref name="fullPane"/>).
        /// </summary>
        public readonly UvReaction UvReactionDocument;
        /// <summary>
        /// UV reaction of face test pane (<paramref name="faceClippedPane"/>).
        /// </summary>
        public readonly UvReaction UvReactionFace;
        /// <summary>
        /// UV reaction of MRZ test pane (<paramref name="mrzClippedPane"/>).
        /// </summary>
        public readonly UvReaction UvReactionMrz;
        /// <summary>
        /// IR ink detection flag.
        /// </summary>
        public readonly bool HasInfraredInk;
        /// <summary>
        /// List of found barcodes.
        /// </summary>
        public readonly List<byte[]> Barcodes;
        /// <summary>
        /// Pixel coordinates of MRZ region in the full scan.
        /// </summary>
        public readonly Rectangle MrzRegionCoordinates;
        /// <summary>
        /// Document shape of the full pane scan.
        /// </summary>
        public DocumentShape FullPaneShape = DocumentShape.Unknown;
        /// <summary>
        /// Document shape of the face clipped scan.
        /// </summary>
        public DocumentShape FaceShape = DocumentShape.Unknown;
        /// <summary>
        /// Document shape of the MRZ region clipped scan.
        /// </summary>
        public DocumentShape MrzRegionShape = DocumentShape.Unknown;
        /// <summary>
        /// Document shape of the document clipped scan.
        /// </summary>
        public DocumentShape DocumentShape = DocumentShape.Unknown;

        /// <summary>
        /// Best available bitmap
        /// </summary>
        /// <value>ClippedDocument, if it is set; FullPane otherwise.</value>
        public Bitmap Bitmap
        {
            get
            {
                // If there is no clipped document this falls back to the full pane, which may
                // itself be null.
                if (ClippedDocument != null)
                    return ClippedDocument;
                else
                    return FullPane;
            }
        }

        /// <summary>
        /// Get existing clipped scan image.
        /// </summary>
        /// <param name="clipping">Clipping type.</param>
        /// <returns>A Bitmap (GDI+) containing the well clipped scan image, <c>null</c> if not present.</returns>
        public Bitmap GetClippedBitmap(Clipping clipping)
        {
            switch (clipping)
            {
                // Values that are not listed are treated as None and return the full pane.
                default:
                case Clipping.None: return FullPane;
                case Clipping.Document: return ClippedDocument;
                case Clipping.Face: return ClippedFace;
                case Clipping.MrzRegion: return ClippedMrzRegion;
            }
        }

        /// <summary>
        /// Get existing clipped scan dimensions.
        /// </summary>
        /// <param name="clipping">Clipping type.</param>
        /// <returns>Dimensions of clipped image in pixel.</returns>
        public Pair<int> GetClippedDimensions(Clipping clipping)
        {
            // Every defined Clipping is stored by the constructor, so the zero pair only appears
            // for values outside the enum.
            if (clippedDimensions.ContainsKey(clipping))
            {
                return clippedDimensions[clipping];
            }
            else
            {
                return new Pair<int>(0, 0);
            }
        }

        /// <summary>
        /// Get existing clipped scan millimeters.
        /// </summary>
        /// <param name="clipping">Clipping type.</param>
        /// <returns>Dimensions of clipped image in mm.</returns>
        public Pair<double> GetClippedMillimeters(Clipping clipping)
        {
            // As with pixel sizes, (0.0, 0.0) only appears for values outside the enum.
            if (clippedMillimeters.ContainsKey(clipping))
            {
                return clippedMillimeters[clipping];
            }
            else
            {
                return new Pair<double>(0.0, 0.0);
            }
        }

        /// <summary>
        /// Get existing clipped scan document shape.
        /// </summary>
        /// <param name="clipping">Clipping type.</param>
        /// <returns>Document shape of clipped image.</returns>
        public DocumentShape GetClippedScanShape(Clipping clipping)
        {
            switch (clipping)
            {
                // Unknown values fall back to the full-pane shape, in the same way as
                // GetClippedBitmap.
                default:
                case Clipping.None: return FullPaneShape;
                case Clipping.Document: return DocumentShape;
                case Clipping.Face: return FaceShape;
                case Clipping.MrzRegion: return MrzRegionShape;
            }
        }

        /// <summary>
        /// Provides native event arguments handle.
        /// </summary>
        public IntPtr Handle
        {
            // This is the raw native pointer as received. This class never frees it, so it is only
            // valid while the native side keeps it.
            get
            {
                return args;
            }
        }

        private IntPtr args;
        /// <summary>
        /// Every result is read eagerly here, so all fields are set before a handler sees the args.
        /// The bitmaps are not disposed by this class.
        /// </summary>
        internal SnapshotEventArgs(IntPtr args)
        {
            this.args = args;
            // Indices 0 to 3 select the full pane, document, face and MRZ images in that order. An
            // index with no image data yields null.
            FullPane = NativeTools.GetClippedScan(args, (uint)Clipping.None);
            ClippedDocument = NativeTools.GetClippedScan(args, (uint)Clipping.Document);
            ClippedFace = NativeTools.GetClippedScan(args, (uint)Clipping.Face);
            ClippedMrzRegion = NativeTools.GetClippedScan(args, (uint)Clipping.MrzRegion);
            DocumentShape = GetClippedScanShape(Clipping.Document);

            // The resolution is read here once. NativeTools reads it again for each bitmap to set
            // its DPI.
            int sx, sy;
            ScanApiNative.EventArgsGetScanResolution(args, out sx, out sy);
            ScanResolution = new Pair<int>(sx, sy);

            // Enum.GetValues returns every defined Clipping, so both dictionaries get an entry for
            // each.
            foreach (Clipping clipping in Enum.GetValues(typeof(Clipping)))
            {
                int cx = 0; int cy = 0;
                // The enum is passed as its uint value, so the Clipping numbering must match what
                // the native side expects.
                ScanApiNative.EventArgsGetClippedScanDimensions(args, (uint)clipping, out cx, out cy);
                clippedDimensions[clipping] = new Pair<int>(cx, cy);

                double rx = 0.0; double ry = 0.0;
                ScanApiNative.EventArgsGetClippedScanMillimeters(args, (uint)clipping, out rx, out ry);
                clippedMillimeters[clipping] = new Pair<double>(rx, ry);
            }
            // The shapes are read directly from the native args here, replacing the value assigned
            // above.
            FullPaneShape = ScanApiNative.EventArgsGetClippedScanShape(args, Clipping.None);
            DocumentShape = ScanApiNative.EventArgsGetClippedScanShape(args, Clipping.Document);
            FaceShape = ScanApiNative.EventArgsGetClippedScanShape(args, Clipping.Face);
            MrzRegionShape = ScanApiNative.EventArgsGetClippedScanShape(args, Clipping.MrzRegion);

            Light = (Light)ScanApiNative.EventArgsGetScanLight(args);
            // Any non-zero native value counts as clipped.
            IsDocumentClipped = ScanApiNative.EventArgsGetScanDocumentIsClipped(args) != 0;
            Result = (Result)ScanApiNative.EventArgsGetScanResult(args);
            Motion = ScanApiNative.EventArgsGetScanMotion(args);

            // MRZ coordinates are only read for a clipped document. Otherwise the rectangle is
            // empty at (0,0,0,0).
            if (IsDocumentClipped)
            {
                int x, y, width, height;
                ScanApiNative.EventArgsGetMrzRegionCoordinates(args, out x, out y, out width, out height);
                MrzRegionCoordinates = new Rectangle(x, y, width, height);
            }
            else
            {
                MrzRegionCoordinates = new Rectangle(0, 0, 0, 0);
            }

            UvReaction = ScanApiNative.EventArgsGetScanUvReaction(args);
            UvReactionDocument = ScanApiNative.EventArgsGetScanUvReactionForTest(args, UvReactionTestType.Document);
            UvReactionFace = ScanApiNative.EventArgsGetScanUvReactionForTest(args, UvReactionTestType.Face);
            UvReactionMrz = ScanApiNative.EventArgsGetScanUvReactionForTest(args, UvReactionTestType.Mrz);
            HasInfraredInk = ScanApiNative.EventArgsGetScanHasInfraredInk(args);

            int barcodeCount = 0;
            // A count of zero or less leaves Barcodes empty, but it is never null.
            barcodeCount = ScanApiNative.EventArgsGetBarcodesCount(args);
            Barcodes = new List<byte[]>();
            for (int i = 0; i < barcodeCount; i++)
            {
                // A zero size adds an empty array, so list positions still match native indices. A
                // negative size throws OverflowException at the allocation.
                int barcodeSize = ScanApiNative.EventArgsGetBarcodeSize(args, i);
                byte[] barcode = new byte[barcodeSize];
                ScanApiNative.EventArgsGetBarcode(args, i, barcode, barcodeSize);
                Barcodes.Add(barcode);
            }
        }
    }

}
