// Stand-in helper of the inner SolreRel SDK: decodes the device's PNG images, crops, scales and encodes them (PNG, BMP).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace SolreRel.SDK.Devices
{
    /// <summary>An 8-bit RGB image.</summary>
    internal class Raster
    {
        public int Width, Height;
        public byte[] Rgb;

        public Raster(int w, int h) { Width = w; Height = h; Rgb = new byte[w * h * 3]; }

        /// <summary>Reads a non-interlaced 8-bit grey, RGB, grey+alpha or RGBA PNG.</summary>
        public static Raster FromPng(byte[] png)
        {
            int pos = 8, w = 0, h = 0, type = 0;
            var idat = new MemoryStream();
            while (pos + 8 <= png.Length)
            {
                int len = BigEndian(png, pos);
                string tag = Encoding.ASCII.GetString(png, pos + 4, 4);
                if (tag == "IHDR")
                {
                    w = BigEndian(png, pos + 8); h = BigEndian(png, pos + 12); type = png[pos + 17];
                    if (png[pos + 16] != 8 || png[pos + 20] != 0 || type == 3) throw new InvalidDataException("unsupported PNG");
                }
                else if (tag == "IDAT") idat.Write(png, pos + 8, len);
                pos += len + 12;
            }
            int bpp = type == 0 ? 1 : type == 2 ? 3 : type == 4 ? 2 : 4, stride = w * bpp;
            var data = new byte[h * (stride + 1)];
            idat.Position = 2;
            using (var z = new DeflateStream(idat, CompressionMode.Decompress))
                for (int n = 0, r; n < data.Length && (r = z.Read(data, n, data.Length - n)) > 0; n += r) { }
            var img = new Raster(w, h);
            var prev = new byte[stride];
            var line = new byte[stride];
            for (int y = 0; y < h; y++)
            {
                int f = data[y * (stride + 1)];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? line[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0, x = data[y * (stride + 1) + 1 + i];
                    if (f == 1) x += a;
                    else if (f == 2) x += b;
                    else if (f == 3) x += (a + b) / 2;
                    else if (f == 4)
                    {
                        int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                        x += pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                    }
                    line[i] = (byte)x;
                }
                for (int i = 0; i < w; i++)
                    for (int k = 0; k < 3; k++)
                        img.Rgb[(y * w + i) * 3 + k] = line[i * bpp + (bpp < 3 ? 0 : k)];
                var t = prev; prev = line; line = t;
            }
            return img;
        }

        /// <summary>Cuts the image to the box of pixels that differ from the glass (the corner pixel).</summary>
        public Raster Crop()
        {
            int x0 = Width, y0 = Height, x1 = -1, y1 = -1;
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    for (int k = 0; k < 3; k++)
                        if (Math.Abs(Rgb[(y * Width + x) * 3 + k] - Rgb[k]) > 40)
                        {
                            x0 = Math.Min(x0, x); x1 = Math.Max(x1, x); y0 = Math.Min(y0, y); y1 = Math.Max(y1, y);
                        }
            if (x1 < 0) return this;
            var r = new Raster(x1 - x0 + 1, y1 - y0 + 1);
            for (int y = 0; y < r.Height; y++)
                Buffer.BlockCopy(Rgb, ((y0 + y) * Width + x0) * 3, r.Rgb, y * r.Width * 3, r.Width * 3);
            return r;
        }

        /// <summary>Enlarges by a whole factor, each pixel repeated.</summary>
        public Raster Scale(int f)
        {
            if (f <= 1) return this;
            var r = new Raster(Width * f, Height * f);
            for (int y = 0; y < r.Height; y++)
                for (int x = 0; x < r.Width; x++)
                    Buffer.BlockCopy(Rgb, ((y / f) * Width + x / f) * 3, r.Rgb, (y * r.Width + x) * 3, 3);
            return r;
        }

        public byte[] ToPng()
        {
            var raw = new MemoryStream();
            using (var z = new DeflateStream(raw, CompressionMode.Compress, true))
                for (int y = 0; y < Height; y++)
                {
                    z.WriteByte(0);
                    z.Write(Rgb, y * Width * 3, Width * 3);
                }
            uint s1 = 1, s2 = 0;
            for (int y = 0; y < Height; y++)
            {
                s2 = (s2 + s1) % 65521;
                for (int i = 0; i < Width * 3; i++) { s1 = (s1 + Rgb[y * Width * 3 + i]) % 65521; s2 = (s2 + s1) % 65521; }
            }
            var zlib = new MemoryStream();
            zlib.WriteByte(0x78); zlib.WriteByte(0x01);
            raw.WriteTo(zlib);
            Put(zlib, (int)((s2 << 16) | s1));
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream();
            Put(ihdr, Width); Put(ihdr, Height);
            ihdr.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", zlib.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>A bottom-up 24-bit BMP.</summary>
        public byte[] ToBmp()
        {
            int stride = (Width * 3 + 3) & ~3, size = 54 + stride * Height;
            var bmp = new byte[size];
            bmp[0] = (byte)'B'; bmp[1] = (byte)'M';
            Little(bmp, 2, size); Little(bmp, 10, 54); Little(bmp, 14, 40); Little(bmp, 18, Width); Little(bmp, 22, Height);
            bmp[26] = 1; bmp[28] = 24; Little(bmp, 34, stride * Height); Little(bmp, 38, 11811); Little(bmp, 42, 11811);
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    for (int k = 0; k < 3; k++)
                        bmp[54 + (Height - 1 - y) * stride + x * 3 + k] = Rgb[(y * Width + x) * 3 + 2 - k];
            return bmp;
        }

        private static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

        private static void Little(byte[] b, int i, int v) { for (int k = 0; k < 4; k++) b[i + k] = (byte)(v >> (8 * k)); }

        private static void Put(Stream s, int v) { for (int k = 3; k >= 0; k--) s.WriteByte((byte)(v >> (8 * k))); }

        private static void Chunk(Stream s, string tag, byte[] data)
        {
            var body = new byte[data.Length + 4];
            Encoding.ASCII.GetBytes(tag, 0, 4, body, 0);
            Buffer.BlockCopy(data, 0, body, 4, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            Put(s, data.Length);
            s.Write(body, 0, body.Length);
            Put(s, (int)~crc);
        }
    }
}
