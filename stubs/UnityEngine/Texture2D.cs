// Stand-in for Unity's UnityEngine.Texture2D (engine not available here): pixels in memory, bottom row first.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private readonly int w;
        private readonly int h;
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            w = width;
            h = height;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// Unlike Unity, the format and mipChain arguments are ignored: pixels are always held as
        /// Color values with no mip levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        public override int width => w;
        public override int height => h;

        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, h - 1) * w + Math.Clamp(x, 0, w - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < w && y >= 0 && y < h)
            {
                pixels[y * w + x] = color;
            }
        }

        /// <summary>
        /// Empty here; in Unity, Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        // Copies the screen's pixels: nothing is drawn here, so the screen holds what the last Camera.Render cleared it to.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    if (sx >= 0 && sx < Screen.width && sy >= 0 && sy < Screen.height)
                    {
                        SetPixel(destX + i, destY + j, Camera.screenColor);
                    }
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + w * 4];
                for (int y = h - 1; y >= 0; y--)
                {
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = pixels[y * w + x];
                        row[1 + x * 4] = c.r;
                        row[2 + x * 4] = c.g;
                        row[3 + x * 4] = c.b;
                        row[4 + x * 4] = c.a;
                    }
                    z.Write(row);
                }
            }
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, w);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
            header[8] = 8;
            header[9] = 6;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(buf, data.Length);
            s.Write(buf);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes);
            s.Write(data);
            uint crc = Crc(0xFFFFFFFFu, typeBytes);
            BinaryPrimitives.WriteUInt32BigEndian(buf, ~Crc(crc, data));
            s.Write(buf);
        }

        private static uint Crc(uint crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1u)));
                }
            }
            return crc;
        }
    }
}
