// Stand-in for UnityEngine's Texture, Texture2D, TextureFormat and RenderTexture (blank placeholders; PNG export of blank pixels).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class Texture2D : Texture
	{
		internal TextureFormat m_Format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// mipChain is ignored; Unity allocates mipmap levels when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = width; m_Height = height; m_Format = textureFormat; m_Name = "";
		}

		public TextureFormat format { get { return m_Format; } }

		// Nothing is drawn, so the pixels stay blank.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		/// <summary>A valid PNG of width x height blank pixels (RGB for RGB24, else RGBA).</summary>
		public byte[] EncodeToPNG()
		{
			int w = Math.Max(1, m_Width), h = Math.Max(1, m_Height);
			bool rgb = m_Format == TextureFormat.RGB24;
			int bpp = rgb ? 3 : 4;
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			WriteBE(ihdr, 0, w); WriteBE(ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = (byte)(rgb ? 2 : 6); ihdr[10] = 0; ihdr[11] = 0; ihdr[12] = 0;
			WriteChunk(png, "IHDR", ihdr);
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + w * bpp]; // filter byte 0, then blank pixels
				// Every row is zeros, so the image is black and, for RGBA, fully transparent,
				// where Unity encodes the texture's real pixels.
				for (int y = 0; y < h; y++) zs.Write(row, 0, row.Length);
			}
			WriteChunk(png, "IDAT", z.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteBE(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4];
			WriteBE(len, 0, data.Length);
			s.Write(len, 0, 4);
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			Buffer.BlockCopy(data, 0, body, 4, data.Length);
			s.Write(body, 0, body.Length);
			byte[] crc = new byte[4];
			WriteBE(crc, 0, (int)Crc32(body));
			s.Write(crc, 0, 4);
		}

		static uint[] s_CrcTable;
		static uint Crc32(byte[] data)
		{
			if (s_CrcTable == null)
			{
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				s_CrcTable = t;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in data) crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}

	public class RenderTexture : Texture
	{
		/// <summary>
		/// Only stored: ReadPixels copies nothing from it, unlike Unity.
		/// </summary>
		public static RenderTexture active { get; set; }

		internal int m_Depth;

		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; m_Depth = depth; m_Name = ""; }

		public int depth { get { return m_Depth; } set { m_Depth = value; } }
	}
}
