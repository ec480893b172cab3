// Stand-in for the Unity engine's renderer and audio: SpriteRenderer, Sprite, Texture2D, TextMesh, AudioSource, AudioClip.
// Nothing is drawn or heard; textures hold their pixels, the screen reads as blank, and audio records what played.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are ignored, so the sprite covers the whole texture, whereas Unity
        /// uses both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public enum TextureFormat { RGB24, RGBA32 }

    public class Texture2D : Object
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.format = format;
            Resize(width, height);
        }

        public int width { get; private set; }
        public int height { get; private set; }
        public TextureFormat format { get; }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        /// <summary>
        /// The mip level is ignored and the full-size pixels always come back, where Unity returns
        /// the pixels of the asked-for mip level.
        /// </summary>
        public Color[] GetPixels(int miplevel) => (Color[])pixels.Clone();
        /// <summary>
        /// Any array is taken as the new pixels whatever its length, whereas Unity checks it
        /// against the texture size.
        /// </summary>
        public void SetPixels(Color[] colors, int miplevel) => pixels = (Color[])colors.Clone();
        /// <summary>
        /// Unity uploads the pixels to the graphics card here; in this stub the pixel array is read
        /// directly, so nothing needs doing.
        /// </summary>
        public void Apply() { }

        // The stand-in screen is blank: the read area turns black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < source.height && destY + y < height; y++)
            {
                for (int x = 0; x < source.width && destX + x < width; x++) pixels[(destY + y) * width + destX + x] = Color.black;
            }
        }

        /// <summary>
        /// Coordinates past the edges clamp to the border pixels; Unity follows the texture's wrap
        /// mode, which is Repeat by default.
        /// </summary>
        Color Pixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];

        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x = (int)Math.Floor(fx), y = (int)Math.Floor(fy);
            float tx = fx - x, ty = fy - y;
            return Color.Lerp(Color.Lerp(Pixel(x, y), Pixel(x + 1, y), tx), Color.Lerp(Pixel(x, y + 1), Pixel(x + 1, y + 1), tx), ty);
        }

        // 8-bit RGBA PNG, rows top first (row 0 of the texture is its bottom).
        public byte[] EncodeToPNG()
        {
            byte[] raw = new byte[height * (1 + width * 4)];
            for (int y = 0; y < height; y++)
            {
                int row = (height - 1 - y) * (1 + width * 4);
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    float[] channels = { c.r, c.g, c.b, c.a };
                    for (int i = 0; i < 4; i++) raw[row + 1 + x * 4 + i] = (byte)Math.Round(Math.Clamp(channels[i], 0, 1) * 255);
                }
            }
            MemoryStream idat = new MemoryStream();
            using (ZLibStream z = new ZLibStream(idat, CompressionLevel.Optimal, true)) z.Write(raw);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Reads 8-bit RGB or RGBA PNGs; any other kind only sets the size and leaves the texture blank.
        internal void LoadImage(byte[] data)
        {
            if (data == null || data.Length < 33) return;
            int pos = 8, colorType = 0, depth = 0;
            MemoryStream idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int length = ReadBigEndian(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                if (type == "IHDR")
                {
                    Resize(ReadBigEndian(data, pos + 8), ReadBigEndian(data, pos + 12));
                    depth = data[pos + 16];
                    colorType = data[pos + 17];
                }
                if (type == "IDAT") idat.Write(data, pos + 8, length);
                pos += 12 + length;
            }
            int bpp = colorType == 6 ? 4 : colorType == 2 ? 3 : 0;
            if (depth != 8 || bpp == 0) return;
            MemoryStream raw = new MemoryStream();
            idat.Position = 0;
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
            byte[] bytes = raw.ToArray();
            int stride = width * bpp;
            byte[] previous = new byte[stride], current = new byte[stride];
            for (int row = 0; row < height; row++)
            {
                int filter = bytes[row * (stride + 1)];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? current[i - bpp] : 0, b = previous[i], c = i >= bpp ? previous[i - bpp] : 0;
                    int p = a + b - c, predictor = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? (Math.Abs(p - a) <= Math.Abs(p - b) && Math.Abs(p - a) <= Math.Abs(p - c) ? a : Math.Abs(p - b) <= Math.Abs(p - c) ? b : c) : 0;
                    current[i] = (byte)(bytes[row * (stride + 1) + 1 + i] + predictor);
                }
                for (int x = 0; x < width; x++)
                {
                    int o = x * bpp;
                    pixels[(height - 1 - row) * width + x] = new Color(current[o] / 255f, current[o + 1] / 255f, current[o + 2] / 255f, bpp == 4 ? current[o + 3] / 255f : 1);
                }
                (previous, current) = (current, previous);
            }
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            for (int i = 0; i < 4; i++) b[at + i] = (byte)(v >> (24 - 8 * i));
        }

        static int ReadBigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] length = new byte[4];
            BigEndian(length, 0, data.Length);
            s.Write(length);
            byte[] body = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ crc >> 1 : crc >> 1;
            }
            byte[] sum = new byte[4];
            BigEndian(sum, 0, (int)~crc);
            s.Write(sum);
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public readonly List<AudioClip> played = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip)
        {
            played.Add(clip);
            Debug.Log("Sound: " + clip.name);
        }
    }
}
