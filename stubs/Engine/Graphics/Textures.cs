// Part of the engine stand-in (a stand-in, not the engine): Texture, Texture2D and RenderTexture as byte
// buffers (nothing is drawn into them), Unity's raw-data size rules per TextureFormat, and PNG encoding.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ETC2_RGB = 45 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public virtual int width { get => m_Width; set => m_Width = value; }
		public virtual int height { get => m_Height; set => m_Height = value; }
		public TextureWrapMode wrapMode;
		internal byte[] m_Data;
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = width; m_Height = height; format = textureFormat;
			mipmapCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
			m_Data = new byte[RawSize()];
		}

		/// <summary>Bytes per pixel, or for 4x4 block formats the negative bytes per block.</summary>
		static int Bpp(TextureFormat f)
		{
			switch (f)
			{
				case TextureFormat.RGB24: return 3;
				case TextureFormat.RGBA32: return 4;
				default: return -8; // ETC2_RGB: 4 bits a pixel
			}
		}

		int RawSize()
		{
			int b = Bpp(format), size = 0;
			for (int i = 0; i < mipmapCount; i++)
			{
				int w = Math.Max(1, m_Width >> i), h = Math.Max(1, m_Height >> i);
				size += b > 0 ? w * h * b : ((w + 3) / 4) * ((h + 3) / 4) * -b;
			}
			return size;
		}

		public byte[] GetRawTextureData() { return (byte[])m_Data.Clone(); }

		public void LoadRawTextureData(byte[] data)
		{
			if (data == null || data.Length < m_Data.Length) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
			Buffer.BlockCopy(data, 0, m_Data, 0, m_Data.Length);
		}

		public void Apply() { }

		/// <summary>Nothing is rendered here, so the pixels read stay blank: the texture keeps its size and bytes.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }

		Color32 GetPixel32(int x, int y)
		{
			int i = (y * m_Width + x) * Bpp(format);
			switch (format)
			{
				case TextureFormat.RGB24: return new Color32(m_Data[i], m_Data[i + 1], m_Data[i + 2], 255);
				case TextureFormat.RGBA32: return new Color32(m_Data[i], m_Data[i + 1], m_Data[i + 2], m_Data[i + 3]);
				default: return new Color32(m_Data[i], m_Data[i], m_Data[i], 255);
			}
		}

		/// <summary>A real PNG (RGBA, 8 bits) of the top mip level; null for block-compressed formats, as Unity refuses them.</summary>
		public byte[] EncodeToPNG()
		{
			int b = Bpp(format);
			if (b != 3 && b != 4) { Debug.LogError("Unable to encode texture in format " + format); return null; }
			var raw = new byte[m_Height * (m_Width * 4 + 1)];
			for (int y = 0; y < m_Height; y++)
				for (int x = 0; x < m_Width; x++)
				{
					var c = GetPixel32(x, m_Height - 1 - y); // PNG rows run top-down, texture rows bottom-up
					int o = y * (m_Width * 4 + 1) + 1 + x * 4;
					raw[o] = c.r; raw[o + 1] = c.g; raw[o + 2] = c.b; raw[o + 3] = c.a;
				}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) zs.Write(raw, 0, raw.Length);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			BE(ihdr, 0, m_Width); BE(ihdr, 4, m_Height); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// <summary>No JPEG encoder in the stand-in: hands back the PNG encoding (a valid image, PNG bytes).</summary>
		public byte[] EncodeToJPG(int quality = 75) { return EncodeToPNG(); }

		static void BE(byte[] a, int o, int v) { a[o] = (byte)(v >> 24); a[o + 1] = (byte)(v >> 16); a[o + 2] = (byte)(v >> 8); a[o + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8]; BE(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			var tail = new byte[4]; BE(tail, 0, (int)~crc);
			s.Write(head); s.Write(data); s.Write(tail);
		}
	}

	/// <summary>A render target: an RGBA byte buffer that nothing renders into (it stays clear).</summary>
	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int antiAliasing = 1;

		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
	}
}
