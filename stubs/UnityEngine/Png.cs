// Part of the Unity engine stand-in: the PNG reader and writer behind Texture2D.LoadImage and EncodeToPNG.
// Deflate comes from System.IO.Compression; pixels are bottom row first, as Texture2D keeps them.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    internal static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] crcTable;

        // 8-bit RGBA, no row filters.
        public static byte[] Encode(int width, int height, Color32[] pixels)
        {
            byte[] raw = new byte[height * (width * 4 + 1)];
            int k = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[k++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw[k++] = c.r; raw[k++] = c.g; raw[k++] = c.b; raw[k++] = c.a;
                }
            }
            MemoryStream z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x9C);
            using (DeflateStream d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(raw, 0, raw.Length);
            WriteBE(z, Adler32(raw));

            MemoryStream png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            MemoryStream header = new MemoryStream();
            WriteBE(header, (uint)width);
            WriteBE(header, (uint)height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", z.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Grey, RGB, palette, grey+alpha and RGBA, 1 to 16 bits, not interlaced; null for anything else.
        public static Color32[] Decode(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < 8) return null;
            for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return null;
            int depth = 0, type = 0, interlace = 0;
            byte[] palette = null, alphas = null;
            MemoryStream idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int length = (int)ReadBE(data, pos);
                string kind = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (length < 0 || start + length > data.Length) return null;
                if (kind == "IHDR")
                {
                    width = (int)ReadBE(data, start);
                    height = (int)ReadBE(data, start + 4);
                    depth = data[start + 8];
                    type = data[start + 9];
                    interlace = data[start + 12];
                }
                else if (kind == "PLTE") { palette = new byte[length]; Array.Copy(data, start, palette, 0, length); }
                else if (kind == "tRNS") { alphas = new byte[length]; Array.Copy(data, start, alphas, 0, length); }
                else if (kind == "IDAT") idat.Write(data, start, length);
                else if (kind == "IEND") break;
                pos = start + length + 4;
            }
            int channels = type == 0 ? 1 : type == 2 ? 3 : type == 3 ? 1 : type == 4 ? 2 : type == 6 ? 4 : 0;
            // Interlaced images come back null here, so Texture2D.LoadImage reports false for
            // them, while Unity's LoadImage reads interlaced PNGs.
            if (width <= 0 || height <= 0 || channels == 0 || interlace != 0 || idat.Length < 2) return null;
            int bits = channels * depth;
            int stride = (width * bits + 7) / 8, bpp = Math.Max(1, bits / 8);
            byte[] raw = new byte[height * (stride + 1)];
            try
            {
                MemoryStream zs = new MemoryStream(idat.ToArray(), 2, (int)idat.Length - 2);
                using (DeflateStream d = new DeflateStream(zs, CompressionMode.Decompress))
                {
                    int read = 0, n;
                    while (read < raw.Length && (n = d.Read(raw, read, raw.Length - read)) > 0) read += n;
                    if (read < raw.Length) return null;
                }
            }
            catch (InvalidDataException) { return null; }

            Color32[] pixels = new Color32[width * height];
            byte[] prior = new byte[stride], row = new byte[stride];
            for (int y = 0; y < height; y++)
            {
                int filter = raw[y * (stride + 1)];
                Array.Copy(raw, y * (stride + 1) + 1, row, 0, stride);
                Unfilter(filter, row, prior, bpp);
                for (int x = 0; x < width; x++)
                    pixels[(height - 1 - y) * width + x] = Pixel(row, x, type, depth, channels, palette, alphas);
                byte[] t = prior; prior = row; row = t;
            }
            return pixels;
        }

        static void Unfilter(int filter, byte[] row, byte[] prior, int bpp)
        {
            for (int i = 0; i < row.Length; i++)
            {
                int a = i >= bpp ? row[i - bpp] : 0, b = prior[i], c = i >= bpp ? prior[i - bpp] : 0;
                int add = 0;
                if (filter == 1) add = a;
                else if (filter == 2) add = b;
                else if (filter == 3) add = (a + b) / 2;
                else if (filter == 4)
                {
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    add = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                }
                row[i] = (byte)(row[i] + add);
            }
        }

        static Color32 Pixel(byte[] row, int x, int type, int depth, int channels, byte[] palette, byte[] alphas)
        {
            int[] v = new int[channels];
            for (int ch = 0; ch < channels; ch++)
            {
                if (depth == 8) v[ch] = row[x * channels + ch];
                else if (depth == 16) v[ch] = row[(x * channels + ch) * 2];
                else
                {
                    int bit = x * depth, sample = (row[bit / 8] >> (8 - depth - bit % 8)) & ((1 << depth) - 1);
                    v[ch] = type == 3 ? sample : sample * 255 / ((1 << depth) - 1);
                }
            }
            switch (type)
            {
                case 0: return new Color32((byte)v[0], (byte)v[0], (byte)v[0], 255);
                case 2: return new Color32((byte)v[0], (byte)v[1], (byte)v[2], 255);
                case 3:
                    int i = v[0];
                    byte alpha = alphas != null && i < alphas.Length ? alphas[i] : (byte)255;
                    return palette != null && i * 3 + 2 < palette.Length
                        ? new Color32(palette[i * 3], palette[i * 3 + 1], palette[i * 3 + 2], alpha)
                        : new Color32(0, 0, 0, alpha);
                case 4: return new Color32((byte)v[0], (byte)v[0], (byte)v[0], (byte)v[1]);
                default: return new Color32((byte)v[0], (byte)v[1], (byte)v[2], (byte)v[3]);
            }
        }

        static void WriteChunk(Stream s, string kind, byte[] body)
        {
            byte[] typed = new byte[body.Length + 4];
            System.Text.Encoding.ASCII.GetBytes(kind, 0, 4, typed, 0);
            Array.Copy(body, 0, typed, 4, body.Length);
            WriteBE(s, (uint)body.Length);
            s.Write(typed, 0, typed.Length);
            WriteBE(s, Crc32(typed));
        }

        static void WriteBE(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static uint ReadBE(byte[] b, int i)
        {
            return (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]);
        }

        static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte x in data) { a = (a + x) % 65521; b = (b + a) % 65521; }
            return b << 16 | a;
        }

        static uint Crc32(byte[] data)
        {
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFF;
            foreach (byte x in data) crc = crcTable[(crc ^ x) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }
    }
}
