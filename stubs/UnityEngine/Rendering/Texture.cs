// Stand-in for UnityEngine's textures: Texture2D keeps real pixels and reads/writes real PNG files.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}

	public class Texture : Object
	{
		protected int w, h;

		public int width { get { return w; } }
		public int height { get { return h; } }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture3D : Texture
	{
	}

	public class Cubemap : Texture
	{
	}

	// Nothing is drawn by the stand-in, so what a camera renders into it is never kept.
	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineHost.WorldReset += () => active = null;
		}

		public RenderTexture(int width, int height, int depth)
		{
			w = width;
			h = height;
		}
	}

	// Rows are kept bottom row first, like Unity. LoadImage decodes non-interlaced 8-bit PNGs (grey, RGB,
	// palette, grey+alpha, RGBA, any row filter); anything else (JPEG...) returns false and leaves the texture as it was.
	public class Texture2D : Texture
	{
		Color[] pixels;
		TextureFormat format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			format = textureFormat;
			Resize(width, height);
		}

		public bool Resize(int width, int height)
		{
			w = width;
			h = height;
			pixels = new Color[w * h];
			return true;
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					if (x + i >= 0 && x + i < w && y + j >= 0 && y + j < h)
					{
						r[j * blockWidth + i] = pixels[(y + j) * w + x + i];
					}
				}
			}
			return r;
		}

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
		}

		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < Math.Min(colors.Length, pixels.Length); i++)
			{
				pixels[i] = new Color(colors[i].r / 255f, colors[i].g / 255f, colors[i].b / 255f, colors[i].a / 255f);
			}
		}

		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
		{
		}

		// The stand-in draws nothing: the pixels read from the screen or a render texture are opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int j = 0; j < (int)source.height; j++)
			{
				for (int i = 0; i < (int)source.width; i++)
				{
					if (destX + i < w && destY + j < h)
					{
						pixels[(destY + j) * w + destX + i] = Color.black;
					}
				}
			}
		}

		static uint[] crcTable;

		static uint Crc(byte[] d)
		{
			if (crcTable == null)
			{
				crcTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					crcTable[n] = c;
				}
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in d)
			{
				crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFFu;
		}

		static void Int(Stream s, uint v)
		{
			s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			Int(s, (uint)data.Length);
			var td = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++)
			{
				td[i] = (byte)type[i];
			}
			data.CopyTo(td, 4);
			s.Write(td, 0, td.Length);
			Int(s, Crc(td));
		}

		static byte Byte(float v)
		{
			return (byte)Math.Round(Mathf.Clamp01(v) * 255f);
		}

		public byte[] EncodeToPNG()
		{
			int ch = format == TextureFormat.RGB24 ? 3 : 4;
			var idat = new MemoryStream();
			using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + w * ch];
				for (int y = h - 1; y >= 0; y--)
				{
					for (int x = 0; x < w; x++)
					{
						Color c = pixels[y * w + x];
						row[1 + x * ch] = Byte(c.r);
						row[2 + x * ch] = Byte(c.g);
						row[3 + x * ch] = Byte(c.b);
						if (ch == 4)
						{
							row[4 + x * ch] = Byte(c.a);
						}
					}
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new MemoryStream();
			Int(ihdr, (uint)w);
			Int(ihdr, (uint)h);
			ihdr.Write(new byte[] { 8, (byte)(ch == 4 ? 6 : 2), 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", idat.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static int BE(byte[] d, int i)
		{
			return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
		}

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 33 || data[0] != 137 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
			{
				return false;
			}
			int pw = BE(data, 16), ph = BE(data, 20), type = data[25];
			int ch = type == 0 || type == 3 ? 1 : type == 2 ? 3 : type == 4 ? 2 : 4;
			if (data[24] != 8 || data[28] != 0)
			{
				return false;
			}
			var idat = new MemoryStream();
			byte[] palette = null;
			for (int p = 8; p + 8 <= data.Length;)
			{
				int len = BE(data, p);
				string t = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
				if (t == "IDAT")
				{
					idat.Write(data, p + 8, len);
				}
				else if (t == "PLTE")
				{
					palette = new byte[len];
					Array.Copy(data, p + 8, palette, 0, len);
				}
				p += 12 + len;
			}
			idat.Position = 0;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(idat, CompressionMode.Decompress))
			{
				z.CopyTo(raw);
			}
			byte[] d = raw.ToArray();
			int stride = pw * ch;
			if (d.Length < (stride + 1) * ph)
			{
				return false;
			}
			var px = new Color[pw * ph];
			var prev = new byte[stride];
			var cur = new byte[stride];
			for (int y = 0; y < ph; y++)
			{
				int f = d[y * (stride + 1)];
				for (int i = 0; i < stride; i++)
				{
					int a = i >= ch ? cur[i - ch] : 0, b = prev[i], c = i >= ch ? prev[i - ch] : 0;
					int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
					int pred = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
					cur[i] = (byte)(d[y * (stride + 1) + 1 + i] + pred);
				}
				for (int x = 0; x < pw; x++)
				{
					int o = x * ch;
					Color col;
					if (type == 3)
					{
						int k = cur[o] * 3;
						col = new Color(palette[k] / 255f, palette[k + 1] / 255f, palette[k + 2] / 255f, 1f);
					}
					else if (ch <= 2)
					{
						col = new Color(cur[o] / 255f, cur[o] / 255f, cur[o] / 255f, ch == 2 ? cur[o + 1] / 255f : 1f);
					}
					else
					{
						col = new Color(cur[o] / 255f, cur[o + 1] / 255f, cur[o + 2] / 255f, ch == 4 ? cur[o + 3] / 255f : 1f);
					}
					px[(ph - 1 - y) * pw + x] = col;
				}
				var tmp = prev;
				prev = cur;
				cur = tmp;
			}
			w = pw;
			h = ph;
			pixels = px;
			format = ch == 2 || ch == 4 ? TextureFormat.RGBA32 : TextureFormat.RGB24;
			return true;
		}
	}
}
