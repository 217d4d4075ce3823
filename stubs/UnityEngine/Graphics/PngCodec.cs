// Part of the stand-in for Unity's image conversion (engine not available here): a PNG reader and writer.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	internal static class PngCodec
	{
		private static readonly byte[] k_signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

		// Adam7 passes: start x, start y, step x, step y.
		private static readonly int[,] k_adam7 = { { 0, 0, 8, 8 }, { 4, 0, 8, 8 }, { 0, 4, 4, 8 }, { 2, 0, 4, 4 }, { 0, 2, 2, 4 }, { 1, 0, 2, 2 }, { 0, 1, 1, 2 } };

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

		public static bool TryDecode(byte[] data, out int width, out int height, out Color[] pixels)
		{
			width = 0;
			height = 0;
			pixels = null;
			if (data == null || data.Length < k_signature.Length || !data.AsSpan(0, k_signature.Length).SequenceEqual(k_signature))
			{
				return false;
			}

			int bitDepth = 0;
			int colourType = 0;
			int interlace = 0;
			byte[] palette = null;
			byte[] transparency = null;
			MemoryStream idat = new MemoryStream();
			int offset = k_signature.Length;
			while (offset + 12 <= data.Length)
			{
				int length = (int)ReadUInt32(data, offset);
				string type = Encoding.ASCII.GetString(data, offset + 4, 4);
				int start = offset + 8;
				if (length < 0 || start + length + 4 > data.Length)
				{
					return false;
				}
				switch (type)
				{
					case "IHDR":
						width = (int)ReadUInt32(data, start);
						height = (int)ReadUInt32(data, start + 4);
						bitDepth = data[start + 8];
						colourType = data[start + 9];
						interlace = data[start + 12];
						break;
					case "PLTE":
						palette = data.AsSpan(start, length).ToArray();
						break;
					case "tRNS":
						transparency = data.AsSpan(start, length).ToArray();
						break;
					case "IDAT":
						idat.Write(data, start, length);
						break;
				}
				offset = start + length + 4;
				if (type == "IEND")
				{
					break;
				}
			}

			int channels = colourType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
			if (width <= 0 || height <= 0 || channels == 0 || (colourType == 3 && palette == null))
			{
				return false;
			}

			byte[] raw;
			try
			{
				idat.Position = 0;
				MemoryStream inflated = new MemoryStream();
				using (ZLibStream zlib = new ZLibStream(idat, CompressionMode.Decompress))
				{
					zlib.CopyTo(inflated);
				}
				raw = inflated.ToArray();
			}
			catch (InvalidDataException)
			{
				return false;
			}

			Color[] result = new Color[width * height];
			int rawOffset = 0;
			int passes = interlace == 1 ? 7 : 1;
			for (int pass = 0; pass < passes; pass++)
			{
				int startX = interlace == 1 ? k_adam7[pass, 0] : 0;
				int startY = interlace == 1 ? k_adam7[pass, 1] : 0;
				int stepX = interlace == 1 ? k_adam7[pass, 2] : 1;
				int stepY = interlace == 1 ? k_adam7[pass, 3] : 1;
				int passWidth = (width - startX + stepX - 1) / stepX;
				int passHeight = (height - startY + stepY - 1) / stepY;
				if (passWidth <= 0 || passHeight <= 0)
				{
					continue;
				}

				int bitsPerPixel = channels * bitDepth;
				int stride = (passWidth * bitsPerPixel + 7) / 8;
				int bytesPerPixel = Math.Max(1, bitsPerPixel / 8);
				byte[] previous = new byte[stride];
				byte[] current = new byte[stride];
				for (int row = 0; row < passHeight; row++)
				{
					if (rawOffset + 1 + stride > raw.Length)
					{
						return false;
					}
					int filter = raw[rawOffset];
					Array.Copy(raw, rawOffset + 1, current, 0, stride);
					rawOffset += 1 + stride;
					if (!Unfilter(filter, current, previous, bytesPerPixel))
					{
						return false;
					}

					int y = height - 1 - (startY + row * stepY);
					for (int column = 0; column < passWidth; column++)
					{
						int x = startX + column * stepX;
						result[y * width + x] = ReadPixel(current, column, bitDepth, colourType, channels, palette, transparency);
					}

					byte[] swap = previous;
					previous = current;
					current = swap;
				}
			}

			pixels = result;
			return true;
		}

		private static bool Unfilter(int filter, byte[] current, byte[] previous, int bytesPerPixel)
		{
			for (int i = 0; i < current.Length; i++)
			{
				int left = i >= bytesPerPixel ? current[i - bytesPerPixel] : 0;
				int up = previous[i];
				int upLeft = i >= bytesPerPixel ? previous[i - bytesPerPixel] : 0;
				int predictor;
				switch (filter)
				{
					case 0: predictor = 0; break;
					case 1: predictor = left; break;
					case 2: predictor = up; break;
					case 3: predictor = (left + up) / 2; break;
					case 4: predictor = Paeth(left, up, upLeft); break;
					default: return false;
				}
				current[i] = (byte)(current[i] + predictor);
			}
			return true;
		}

		private static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a);
			int pb = Math.Abs(p - b);
			int pc = Math.Abs(p - c);
			if (pa <= pb && pa <= pc)
			{
				return a;
			}
			return pb <= pc ? b : c;
		}

		private static Color ReadPixel(byte[] row, int column, int bitDepth, int colourType, int channels, byte[] palette, byte[] transparency)
		{
			int[] samples = new int[channels];
			for (int channel = 0; channel < channels; channel++)
			{
				samples[channel] = ReadSample(row, column * channels + channel, bitDepth);
			}

			if (colourType == 3)
			{
				int index = samples[0];
				if (index * 3 + 2 >= palette.Length)
				{
					return new Color(0f, 0f, 0f, 1f);
				}
				float paletteAlpha = transparency != null && index < transparency.Length ? transparency[index] / 255f : 1f;
				return new Color(palette[index * 3] / 255f, palette[index * 3 + 1] / 255f, palette[index * 3 + 2] / 255f, paletteAlpha);
			}

			float max = (1 << bitDepth) - 1;
			switch (colourType)
			{
				case 0:
				{
					bool keyed = transparency != null && transparency.Length >= 2 && ReadSample(transparency, 0, 16) == samples[0];
					float grey = samples[0] / max;
					return new Color(grey, grey, grey, keyed ? 0f : 1f);
				}
				case 2:
				{
					bool keyed = transparency != null && transparency.Length >= 6 && ReadSample(transparency, 0, 16) == samples[0]
						&& ReadSample(transparency, 1, 16) == samples[1] && ReadSample(transparency, 2, 16) == samples[2];
					return new Color(samples[0] / max, samples[1] / max, samples[2] / max, keyed ? 0f : 1f);
				}
				case 4:
					return new Color(samples[0] / max, samples[0] / max, samples[0] / max, samples[1] / max);
				default:
					return new Color(samples[0] / max, samples[1] / max, samples[2] / max, samples[3] / max);
			}
		}

		// The index-th sample of bitDepth bits (1, 2, 4, 8 or 16, big-endian, most significant bits first).
		private static int ReadSample(byte[] bytes, int index, int bitDepth)
		{
			if (bitDepth == 16)
			{
				return (bytes[index * 2] << 8) | bytes[index * 2 + 1];
			}
			if (bitDepth == 8)
			{
				return bytes[index];
			}
			int bit = index * bitDepth;
			int shift = 8 - bitDepth - bit % 8;
			return (bytes[bit / 8] >> shift) & ((1 << bitDepth) - 1);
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
