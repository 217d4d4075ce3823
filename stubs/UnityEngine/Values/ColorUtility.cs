// Stand-in for Unity's UnityEngine.ColorUtility (engine not available here).
using System;
using System.Globalization;

namespace UnityEngine
{
	public static class ColorUtility
	{
		public static string ToHtmlStringRGBA(Color color)
		{
			return ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2") + ToByte(color.a).ToString("X2");
		}

		// "#RRGGBB" or "#RRGGBBAA", the forms the game's data holds (Unity also reads "#RGB", "#RGBA" and colour names).
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = default(Color);
			string hex = htmlString != null && htmlString.StartsWith("#") ? htmlString.Substring(1) : string.Empty;
			if (hex.Length == 6)
			{
				hex += "FF";
			}

			uint rgba;
			if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out rgba))
			{
				return false;
			}

			color = new Color((rgba >> 24) / 255f, ((rgba >> 16) & 0xFF) / 255f, ((rgba >> 8) & 0xFF) / 255f, (rgba & 0xFF) / 255f);
			return true;
		}

		private static byte ToByte(float component)
		{
			return (byte)Math.Clamp((int)Math.Round(component * 255f), 0, 255);
		}
	}
}
