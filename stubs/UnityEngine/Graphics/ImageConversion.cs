// Stand-in for Unity's UnityEngine.ImageConversion (engine not available here): PNG only, through PngCodec.
namespace UnityEngine
{
	public static class ImageConversion
	{
		// Replaces the texture's size and pixels with the image's; false (texture unchanged) if the data is not a readable PNG.
		public static bool LoadImage(this Texture2D tex, byte[] data)
		{
			int width;
			int height;
			Color[] pixels;
			if (!PngCodec.TryDecode(data, out width, out height, out pixels))
			{
				return false;
			}
			tex.Resize(width, height);
			tex.m_pixels = pixels;
			tex.m_format = TextureFormat.RGBA32;
			return true;
		}

		// RGB for RGB24 textures, RGBA otherwise, as Unity.
		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			return PngCodec.Encode(tex.width, tex.height, tex.m_pixels, tex.m_format != TextureFormat.RGB24);
		}
	}
}
