// Stand-in for Unity's UnityEngine.Texture2D (engine not available here): keeps real pixels, row 0 at the bottom as in Unity.
using System;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		internal Color[] m_pixels;
		internal TextureFormat m_format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_format = textureFormat;
			Resize(width, height);
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, width, height, colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
			{
				throw new ArgumentException("Texture rectangle is out of bounds (x + width must be <= width, y + height must be <= height)");
			}
			if (colors.Length < blockWidth * blockHeight)
			{
				throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data");
			}

			for (int row = 0; row < blockHeight; row++)
			{
				Array.Copy(colors, row * blockWidth, m_pixels, (y + row) * width + x, blockWidth);
			}
		}

		// Reads the screen; no renderer is rebuilt here, so the screen is blank (transparent black).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int right = Math.Min(width, destX + (int)source.width);
			int top = Math.Min(height, destY + (int)source.height);
			for (int y = Math.Max(0, destY); y < top; y++)
			{
				for (int x = Math.Max(0, destX); x < right; x++)
				{
					m_pixels[y * width + x] = new Color(0f, 0f, 0f, 0f);
				}
			}
		}

		public void Apply()
		{
			// Unity uploads the pixels to the graphics card here; there is none, the pixels above are the texture.
		}

		internal void Resize(int newWidth, int newHeight)
		{
			width = newWidth;
			height = newHeight;
			m_pixels = new Color[newWidth * newHeight];
		}
	}
}
