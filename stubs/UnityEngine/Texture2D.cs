// Stand-in for the engine's textures: pixels kept in memory. PNG files are read for their size
// only (pixels start clear) and written uncompressed-filter PNG through zlib.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32, RGBA32, ETC2_RGBA8 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class RenderTexture : Object
    {
        public static RenderTexture active;
        public int width, height;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        public FilterMode filterMode;
        Color[] pixels;

        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { Resize(width, height); }

        void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }

        /// <summary>
        /// Coordinates outside the texture throw or land in another row here, while Unity clamps or
        /// repeats them by the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var block = new Color[w * h];
            for (int j = 0; j < h; j++) Array.Copy(pixels, (y + j) * width + x, block, j * w, w);
            return block;
        }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }
        public void SetPixels(int x, int y, int w, int h, Color[] colors)
        {
            for (int j = 0; j < h; j++) Array.Copy(colors, j * w, pixels, (y + j) * width + x, w);
        }
        public void Apply() { }

        // Nothing is rendered here, so the screen reads as clear pixels.
        public void ReadPixels(Rect source, int destX, int destY) { }

        public bool LoadImage(byte[] data)
        {
            // JPG data fails this check and returns false, unlike Unity, whose LoadImage also
            // decodes JPG.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            Resize(BigEndian(data, 16), BigEndian(data, 20));
            return true;
        }

        // Shelf packing: rows left to right, a new row when the width runs out.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            var places = new RectInt[textures.Length];
            int x = 0, y = 0, row = 0, w = 0;
            for (int i = 0; i < textures.Length; i++)
            {
                if (x > 0 && x + textures[i].width > maximumAtlasSize) { x = 0; y += row + padding; row = 0; }
                places[i] = new RectInt(x, y, textures[i].width, textures[i].height);
                x += textures[i].width + padding;
                row = Math.Max(row, textures[i].height);
                w = Math.Max(w, x - padding);
            }
            // The height is not held to maximumAtlasSize and no texture is scaled down, whereas
            // Unity scales the textures down when they do not fit the maximum size.
            Resize(Math.Max(w, 1), Math.Max(y + row, 1));
            var rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                var p = places[i];
                SetPixels(p.x, p.y, p.w, p.h, textures[i].pixels);
                rects[i] = new Rect((float)p.x / width, (float)p.y / height, (float)p.w / width, (float)p.h / height);
            }
            return rects;
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    foreach (var v in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255));
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteBigEndian(header, 0, width); WriteBigEndian(header, 4, height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        struct RectInt { public int x, y, w, h; public RectInt(int x, int y, int w, int h) { this.x = x; this.y = y; this.w = w; this.h = h; } }

        static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
        static void WriteBigEndian(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head);
            s.Write(data);
            uint crc = 0xffffffff;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            WriteBigEndian(tail, 0, (int)~crc);
            s.Write(tail);
        }
    }
}
