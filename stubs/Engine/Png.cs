// PNG reading and writing for the stand-ins (8-bit RGBA out; 8-bit grey, RGB and RGBA in).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static byte[] Encode(int width, int height, byte[] rgba)
        {
            MemoryStream raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                raw.Write(rgba, y * width * 4, width * 4);
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);

            MemoryStream png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        public static bool TryDecode(byte[] data, out int width, out int height, out byte[] rgba)
        {
            width = height = 0;
            rgba = null;
            try
            {
                if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(Signature)) return false;
                int colorType = 0, channels = 0;
                MemoryStream idat = new MemoryStream();
                for (int pos = 8; pos + 8 <= data.Length;)
                {
                    int length = ReadInt(data, pos);
                    string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                    if (type == "IHDR")
                    {
                        width = ReadInt(data, pos + 8);
                        height = ReadInt(data, pos + 12);
                        colorType = data[pos + 17];
                        if (data[pos + 16] != 8 || data[pos + 20] != 0) return false;
                        // Only 8-bit grey, RGB and RGBA images that are not interlaced decode
                        // here; palette and grey-with-alpha images give false. Unity's LoadImage
                        // reads palette PNGs as well.
                        channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 6 ? 4 : 0;
                        if (channels == 0) return false;
                    }
                    else if (type == "IDAT") idat.Write(data, pos + 8, length);
                    pos += 12 + length;
                }
                idat.Position = 0;
                MemoryStream raw = new MemoryStream();
                using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
                byte[] bytes = raw.ToArray();
                int stride = width * channels;
                byte[] prev = new byte[stride], line = new byte[stride];
                rgba = new byte[width * height * 4];
                for (int y = 0; y < height; y++)
                {
                    int filter = bytes[y * (stride + 1)];
                    Array.Copy(bytes, y * (stride + 1) + 1, line, 0, stride);
                    for (int i = 0; i < stride; i++)
                    {
                        int a = i >= channels ? line[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                        int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0;
                        line[i] = (byte)(line[i] + add);
                    }
                    for (int x = 0; x < width; x++)
                    {
                        int o = (y * width + x) * 4, s = x * channels;
                        rgba[o] = line[s];
                        rgba[o + 1] = channels >= 3 ? line[s + 1] : line[s];
                        rgba[o + 2] = channels >= 3 ? line[s + 2] : line[s];
                        rgba[o + 3] = channels == 4 ? line[s + 3] : (byte)255;
                    }
                    (prev, line) = (line, prev);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        static void Chunk(Stream s, string type, byte[] body)
        {
            byte[] head = new byte[8];
            WriteInt(head, 0, body.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            uint crc = Crc(Crc(0xFFFFFFFF, head, 4, 4), body, 0, body.Length) ^ 0xFFFFFFFF;
            byte[] tail = new byte[4];
            WriteInt(tail, 0, (int)crc);
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte[] data, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }

        static void WriteInt(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static int ReadInt(byte[] b, int o) { return (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3]; }
    }
}
