// Stand-in for the Unity engine's textures and images (UnityEngine): Texture2D keeps its pixels in memory
// (row 0 at the bottom) and reads and writes real PNG files; RenderTexture, Sprite, ImageConversion, ScreenCapture.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain is ignored and no mip levels are kept, where Unity builds them when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Texture2D.SetPixels: array size does not match the texture");
            Array.Copy(colors, pixels, pixels.Length);
        }

        public void Apply() { }

        // Reads from RenderTexture.active, which holds what its camera last cleared it to.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color c = RenderTexture.active != null ? RenderTexture.active.contents : Color.clear;
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                    pixels[(destY + y) * width + destX + x] = c;
        }

        public byte[] EncodeToPNG() => Png.Encode(pixels, width, height, format != TextureFormat.RGB24);

        /// <summary>
        /// Only PNG with 8-bit channels that is not interlaced loads here, where Unity's LoadImage
        /// also reads JPG; a failed load leaves width, height and pixels as they were.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (!Png.Decode(data, out int w, out int h, out Color[] px)) return false;
            width = w;
            height = h;
            pixels = px;
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        internal Color contents = Color.clear;
        /// <summary>
        /// depth is ignored and no depth buffer is kept, where Unity gives the texture one with
        /// that many bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(Texture2D tex, byte[] data) => tex.LoadImage(data);
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// pivot and pixelsPerUnit are dropped, where Unity's sprite keeps them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite { texture = texture, rect = rect };
    }

    public static class ScreenCapture
    {
        // A file name without a folder is written to persistentDataPath, as on a phone; the screen is blank.
        public static void CaptureScreenshot(string filename)
        {
            var shot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), shot.EncodeToPNG());
        }
    }

    // PNG with 8-bit channels (grey, grey+alpha, palette, RGB, RGBA), not interlaced.
    static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static readonly uint[] CrcTable = MakeCrcTable();

        public static byte[] Encode(Color[] pixels, int width, int height, bool alpha)
        {
            int bpp = alpha ? 4 : 3;
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * bpp];
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = pixels[y * width + x];
                        int o = 1 + x * bpp;
                        row[o] = c.r; row[o + 1] = c.g; row[o + 2] = c.b;
                        if (alpha) row[o + 3] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            var png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)width);
            BigEndian(ihdr, 4, (uint)height);
            ihdr[8] = 8;
            ihdr[9] = (byte)(alpha ? 6 : 2);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        public static bool Decode(byte[] data, out int width, out int height, out Color[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(Signature)) return false;
            int depth = 0, type = 0, interlace = 0;
            byte[] palette = new byte[0], trns = new byte[0];
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= data.Length;)
            {
                int len = (int)ReadBigEndian(data, p);
                string name = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
                int start = p + 8;
                if (len < 0 || start + len > data.Length) return false;
                if (name == "IHDR")
                {
                    width = (int)ReadBigEndian(data, start);
                    height = (int)ReadBigEndian(data, start + 4);
                    depth = data[start + 8]; type = data[start + 9]; interlace = data[start + 12];
                }
                else if (name == "PLTE") palette = data.AsSpan(start, len).ToArray();
                else if (name == "tRNS") trns = data.AsSpan(start, len).ToArray();
                else if (name == "IDAT") idat.Write(data, start, len);
                else if (name == "IEND") break;
                p = start + len + 4;
            }
            int channels = type == 0 ? 1 : type == 2 ? 3 : type == 3 ? 1 : type == 4 ? 2 : type == 6 ? 4 : 0;
            if (depth != 8 || interlace != 0 || channels == 0 || width <= 0 || height <= 0) return false;

            int stride = width * channels;
            var raw = new byte[height * (stride + 1)];
            try
            {
                idat.Position = 0;
                using (var z = new ZLibStream(idat, CompressionMode.Decompress))
                    z.ReadExactly(raw, 0, raw.Length);
            }
            catch (Exception e) when (e is InvalidDataException || e is EndOfStreamException) { return false; }

            var cur = new byte[stride];
            var prev = new byte[stride];
            pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                int f = raw[y * (stride + 1)];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    int v = raw[y * (stride + 1) + 1 + i];
                    cur[i] = (byte)(f == 1 ? v + a : f == 2 ? v + b : f == 3 ? v + (a + b) / 2 : f == 4 ? v + Paeth(a, b, c) : v);
                }
                for (int x = 0; x < width; x++)
                {
                    int o = x * channels;
                    Color32 px;
                    if (type == 0) px = new Color32(cur[o], cur[o], cur[o], 255);
                    else if (type == 4) px = new Color32(cur[o], cur[o], cur[o], cur[o + 1]);
                    else if (type == 2) px = new Color32(cur[o], cur[o + 1], cur[o + 2], 255);
                    else if (type == 6) px = new Color32(cur[o], cur[o + 1], cur[o + 2], cur[o + 3]);
                    else
                    {
                        int k = cur[o];
                        if (k * 3 + 2 >= palette.Length) return false;
                        px = new Color32(palette[k * 3], palette[k * 3 + 1], palette[k * 3 + 2], k < trns.Length ? trns[k] : (byte)255);
                    }
                    pixels[(height - 1 - y) * width + x] = px;
                }
                (cur, prev) = (prev, cur);
            }
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        static void Chunk(Stream s, string name, byte[] body)
        {
            var head = new byte[8];
            BigEndian(head, 0, (uint)body.Length);
            System.Text.Encoding.ASCII.GetBytes(name, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++) crc = CrcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
            foreach (byte b in body) crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            var tail = new byte[4];
            BigEndian(tail, 0, crc ^ 0xFFFFFFFF);
            s.Write(tail, 0, 4);
        }

        static uint[] MakeCrcTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        static void BigEndian(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static uint ReadBigEndian(byte[] b, int o) => (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);
    }
}
