// Stand-in for Unity's textures: Texture2D keeps real pixels and reads/writes PNG; render textures only keep their settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
        RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, BC6H = 24, BC7 = 25, BC4 = 26, BC5 = 27,
        DXT1Crunched = 28, DXT5Crunched = 29, RG16 = 62, R8 = 63
    }
    public enum RenderTextureFormat
    {
        ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9,
        ARGB64 = 10, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16, ARGBInt = 17, RGInt = 18, RInt = 19, BGRA32 = 20,
        RGB111110Float = 22, RG32 = 23, RGBAUShort = 24, RG16 = 25
    }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public virtual TextureDimension dimension { get; set; } = TextureDimension.Tex2D;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        private Color[] m_Pixels;
        private static readonly Color s_Initial = new Color(205f / 255f, 205f / 255f, 205f / 255f, 205f / 255f);
        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            name = "";
            Init(width, height, format, mipmap);
        }

        private void Init(int w, int h, TextureFormat f, bool mipmap)
        {
            if (w < 0 || h < 0) throw new ArgumentException("Texture dimensions must be positive");
            m_Width = w; m_Height = h; format = f;
            mipmapCount = mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(w, h)), 2)) : 1;
            m_Pixels = Enumerable.Repeat(Quantize(s_Initial), w * h).ToArray();
        }

        public override int width { get => m_Width; set => throw new NotSupportedException("Texture2D width is read-only; use Resize."); }
        public override int height { get => m_Height; set => throw new NotSupportedException("Texture2D height is read-only; use Resize."); }

        private static float Q8(float v) => Mathf.Round(Mathf.Clamp01(v) * 255f) / 255f;
        private Color Quantize(Color c)
        {
            switch (format)
            {
                case TextureFormat.RGB24: case TextureFormat.RGB565: return new Color(Q8(c.r), Q8(c.g), Q8(c.b), 1f);
                case TextureFormat.ARGB32: case TextureFormat.RGBA32: case TextureFormat.BGRA32: case TextureFormat.ARGB4444: case TextureFormat.RGBA4444:
                    return new Color(Q8(c.r), Q8(c.g), Q8(c.b), Q8(c.a));
                case TextureFormat.Alpha8: return new Color(1f, 1f, 1f, Q8(c.a));
                default: return c;
            }
        }

        private int Wrap(int v, int size)
        {
            if (size == 0) return 0;
            if (wrapMode == TextureWrapMode.Clamp) return Mathf.Clamp(v, 0, size - 1);
            int m = v % size; return m < 0 ? m + size : m;
        }

        public Color GetPixel(int x, int y) => m_Pixels.Length == 0 ? default : m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(a, b, ty);
        }
        public Color[] GetPixels() => GetPixels(0);
        public Color[] GetPixels(int miplevel) => (Color[])m_Pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
            return r;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = Quantize(color);
        }
        public void SetPixels(Color[] colors) => SetPixels(colors, 0);
        public void SetPixels(Color[] colors, int miplevel)
        {
            if (miplevel != 0) return;
            if (colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < colors.Length; i++) m_Pixels[i] = Quantize(colors[i]);
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
        {
            if (miplevel != 0) return;
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public bool Resize(int width, int height) { Init(width, height, format, mipmapCount > 1); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { Init(width, height, format, hasMipMap); return true; }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }

        public byte[] EncodeToPNG() => Png.Encode(m_Width, m_Height, m_Pixels, format != TextureFormat.RGB24 && format != TextureFormat.RGB565);
        // No JPEG encoder in the stand-in: the bytes are a PNG (LoadImage reads them back).
        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality) => Png.Encode(m_Width, m_Height, m_Pixels, false);

        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (!Png.TryDecode(data, out int w, out int h, out Color[] px)) return false;
            TextureFormat f = format == TextureFormat.RGB24 || format == TextureFormat.ARGB32 ? format : TextureFormat.RGBA32;
            Init(w, h, f, mipmapCount > 1);
            SetPixels(px);
            return true;
        }
    }

    public sealed class Texture2DArray : Texture
    {
        private readonly Color[][] m_Slices;
        public int depth { get; }
        public TextureFormat format { get; }
        public Texture2DArray(int width, int height, int depth, TextureFormat format, bool mipmap) : this(width, height, depth, format, mipmap, false) { }
        public Texture2DArray(int width, int height, int depth, TextureFormat format, bool mipmap, bool linear)
        {
            name = ""; m_Width = width; m_Height = height; this.depth = depth; this.format = format;
            dimension = TextureDimension.Tex2DArray;
            m_Slices = Enumerable.Range(0, depth).Select(_ => new Color[width * height]).ToArray();
        }
        public Color[] GetPixels(int arrayElement, int miplevel = 0) => (Color[])m_Slices[arrayElement].Clone();
        public void SetPixels(Color[] colors, int arrayElement, int miplevel = 0)
        {
            if (miplevel == 0) Array.Copy(colors, m_Slices[arrayElement], Math.Min(colors.Length, m_Slices[arrayElement].Length));
        }
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class RenderTexture : Texture
    {
        private bool m_Created;
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            name = ""; m_Width = width; m_Height = height; this.depth = depth; this.format = format;
            sRGB = readWrite != RenderTextureReadWrite.Linear;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool sRGB { get; private set; }
        public int volumeDepth { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public int antiAliasing { get; set; } = 1;
        public bool Create() { m_Created = true; return true; }
        public bool IsCreated() => m_Created;
        public void Release() => m_Created = false;
        public void DiscardContents() { }
    }

    internal static class Png
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] s_Crc;

        private static uint Crc(byte[] data, int start, int count)
        {
            if (s_Crc == null)
            {
                s_Crc = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; s_Crc[n] = c; }
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = start; i < start + count; i++) crc = s_Crc[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        private static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        private static uint ReadBE(byte[] b, int o) => (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);

        private static void Chunk(Stream s, string type, byte[] data)
        {
            WriteBE(s, (uint)data.Length);
            byte[] td = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
            Buffer.BlockCopy(data, 0, td, 4, data.Length);
            s.Write(td, 0, td.Length);
            WriteBE(s, Crc(td, 0, td.Length));
        }

        internal static byte[] Encode(int w, int h, Color[] px, bool alpha)
        {
            int bpp = alpha ? 4 : 3;
            var raw = new byte[(w * bpp + 1) * h];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[y * w + x];
                    raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b;
                    if (alpha) raw[o++] = c.a;
                }
            }
            var ms = new MemoryStream();
            ms.Write(Signature, 0, 8);
            var ihdr = new MemoryStream();
            WriteBE(ihdr, (uint)w); WriteBE(ihdr, (uint)h);
            ihdr.WriteByte(8); ihdr.WriteByte((byte)(alpha ? 6 : 2)); ihdr.WriteByte(0); ihdr.WriteByte(0); ihdr.WriteByte(0);
            Chunk(ms, "IHDR", ihdr.ToArray());
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) zs.Write(raw, 0, raw.Length);
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        private static int Paeth(int a, int b, int c)
        {
            int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
            return pa <= pb && pa <= pc ? a : (pb <= pc ? b : c);
        }

        internal static bool TryDecode(byte[] data, out int w, out int h, out Color[] px)
        {
            w = h = 0; px = null;
            if (data == null || data.Length < 8 || !data.Take(8).SequenceEqual(Signature)) return false;
            int depth = 0, type = 0, interlace = 0;
            byte[] palette = null, trns = null;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= data.Length;)
            {
                int len = (int)ReadBE(data, p);
                string t = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
                int d = p + 8;
                if (d + len > data.Length) return false;
                if (t == "IHDR") { w = (int)ReadBE(data, d); h = (int)ReadBE(data, d + 4); depth = data[d + 8]; type = data[d + 9]; interlace = data[d + 12]; }
                else if (t == "PLTE") palette = data.Skip(d).Take(len).ToArray();
                else if (t == "tRNS") trns = data.Skip(d).Take(len).ToArray();
                else if (t == "IDAT") idat.Write(data, d, len);
                else if (t == "IEND") break;
                p = d + len + 4;
            }
            if (depth != 8 || interlace != 0 || w <= 0 || h <= 0) return false;
            int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (channels == 0 || (type == 3 && palette == null)) return false;
            int stride = w * channels;
            byte[] raw;
            try
            {
                idat.Position = 0;
                using var zs = new ZLibStream(idat, CompressionMode.Decompress);
                var outMs = new MemoryStream();
                zs.CopyTo(outMs);
                raw = outMs.ToArray();
            }
            catch (InvalidDataException) { return false; }
            if (raw.Length < (stride + 1) * h) return false;
            var cur = new byte[stride]; var prev = new byte[stride];
            px = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                int f = raw[y * (stride + 1)];
                Buffer.BlockCopy(raw, y * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    int add = f switch
                    {
                        1 => a, 2 => b, 3 => (a + b) / 2,
                        4 => Paeth(a, b, c),
                        _ => 0
                    };
                    cur[i] = (byte)(cur[i] + add);
                }
                int row = h - 1 - y;
                for (int x = 0; x < w; x++)
                {
                    int o = x * channels;
                    Color32 col = type switch
                    {
                        0 => new Color32(cur[o], cur[o], cur[o], 255),
                        2 => new Color32(cur[o], cur[o + 1], cur[o + 2], 255),
                        3 => new Color32(palette[cur[o] * 3], palette[cur[o] * 3 + 1], palette[cur[o] * 3 + 2], trns != null && cur[o] < trns.Length ? trns[cur[o]] : (byte)255),
                        4 => new Color32(cur[o], cur[o], cur[o], cur[o + 1]),
                        _ => new Color32(cur[o], cur[o + 1], cur[o + 2], cur[o + 3]),
                    };
                    px[row * w + x] = col;
                }
                var tmp = prev; prev = cur; cur = tmp;
            }
            return true;
        }
    }
}
