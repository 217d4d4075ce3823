// Part of the stand-in for Unity's image conversion (engine not available here): a PNG writer, and a reader of what it writes.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	internal static class PngCodec
	{
		private static readonly byte[] k_signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

		private static uint[] s_crcTable;

		// pixels: Unity's order, row 0 at the bottom.
		public static byte[] Encode(int width, int height, Color[] pixels, bool alpha)
		{
			int channels = alpha ? 4 : 3;
			byte[] raw = new byte[height * (1 + width * channels)];
			int index = 0;
			for (int row = 0; row < height; row++)
			{
				raw[index++] = 0;
				int y = height - 1 - row;
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					raw[index++] = ToByte(c.r);
					raw[index++] = ToByte(c.g);
					raw[index++] = ToByte(c.b);
					if (alpha)
					{
						raw[index++] = ToByte(c.a);
					}
				}
			}

			MemoryStream compressed = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
			{
				zlib.Write(raw, 0, raw.Length);
			}

			byte[] header = new byte[13];
			WriteUInt32(header, 0, (uint)width);
			WriteUInt32(header, 4, (uint)height);
			header[8] = 8;
			header[9] = (byte)(alpha ? 6 : 2);

			MemoryStream png = new MemoryStream();
			png.Write(k_signature, 0, k_signature.Length);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Reads what Encode writes: 8-bit RGB or RGBA, not interlaced, unfiltered rows; false for any other PNG or data.
		public static bool TryDecode(byte[] data, out int width, out int height, out Color[] pixels)
		{
			width = 0;
			height = 0;
			pixels = null;
			if (data == null || data.Length < k_signature.Length || !data.AsSpan(0, k_signature.Length).SequenceEqual(k_signature))
			{
				return false;
			}

			int channels = 0;
			MemoryStream idat = new MemoryStream();
			for (int offset = k_signature.Length; offset + 12 <= data.Length; )
			{
				int length = (int)ReadUInt32(data, offset);
				string type = Encoding.ASCII.GetString(data, offset + 4, 4);
				int start = offset + 8;
				if (length < 0 || start + length + 4 > data.Length)
				{
					return false;
				}
				// A 16-bit or interlaced image skips this branch and leaves width at 0, and a grey
				// or palette one leaves channels at 0, so each gives false at the check below,
				// while Unity's LoadImage reads all of these.
				if (type == "IHDR" && length == 13 && data[start + 8] == 8 && data[start + 12] == 0)
				{
					width = (int)ReadUInt32(data, start);
					height = (int)ReadUInt32(data, start + 4);
					channels = data[start + 9] switch { 2 => 3, 6 => 4, _ => 0 };
				}
				else if (type == "IDAT")
				{
					idat.Write(data, start, length);
				}
				offset = start + length + 4;
			}
			if (width <= 0 || height <= 0 || channels == 0)
			{
				return false;
			}

			MemoryStream raw = new MemoryStream();
			try
			{
				idat.Position = 0;
				using (ZLibStream zlib = new ZLibStream(idat, CompressionMode.Decompress))
				{
					zlib.CopyTo(raw);
				}
			}
			catch (InvalidDataException)
			{
				return false;
			}

			byte[] bytes = raw.ToArray();
			int stride = 1 + width * channels;
			if (bytes.Length != height * stride)
			{
				return false;
			}
			Color[] result = new Color[width * height];
			for (int row = 0; row < height; row++)
			{
				// A row whose filter byte is not 0 (PNG numbers the Sub, Up, Average and Paeth
				// filters 1 to 4) fails the whole decode, where Unity's LoadImage undoes those
				// filters.
				if (bytes[row * stride] != 0)
				{
					return false;
				}
				int y = height - 1 - row;
				for (int x = 0; x < width; x++)
				{
					int i = row * stride + 1 + x * channels;
					result[y * width + x] = new Color(bytes[i] / 255f, bytes[i + 1] / 255f, bytes[i + 2] / 255f, channels == 4 ? bytes[i + 3] / 255f : 1f);
				}
			}

			pixels = result;
			return true;
		}

		private static byte ToByte(float component)
		{
			return (byte)Math.Clamp((int)Math.Round(component * 255f), 0, 255);
		}

		private static void WriteChunk(Stream stream, string type, byte[] content)
		{
			byte[] chunk = new byte[content.Length + 12];
			WriteUInt32(chunk, 0, (uint)content.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			Array.Copy(content, 0, chunk, 8, content.Length);
			WriteUInt32(chunk, content.Length + 8, Crc(chunk, 4, content.Length + 4));
			stream.Write(chunk, 0, chunk.Length);
		}

		private static uint Crc(byte[] bytes, int start, int length)
		{
			if (s_crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					}
					table[n] = c;
				}
				s_crcTable = table;
			}

			uint crc = 0xFFFFFFFF;
			for (int i = start; i < start + length; i++)
			{
				crc = s_crcTable[(crc ^ bytes[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFF;
		}

		private static void WriteUInt32(byte[] bytes, int offset, uint value)
		{
			bytes[offset] = (byte)(value >> 24);
			bytes[offset + 1] = (byte)(value >> 16);
			bytes[offset + 2] = (byte)(value >> 8);
			bytes[offset + 3] = (byte)value;
		}

		private static uint ReadUInt32(byte[] bytes, int offset)
		{
			return ((uint)bytes[offset] << 24) | ((uint)bytes[offset + 1] << 16) | ((uint)bytes[offset + 2] << 8) | bytes[offset + 3];
		}
	}
}
