// Stand-in for Unity's UnityEngine.ColorUtility (engine not available here).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class ColorUtility
	{
		// The colour names Unity's parser accepts (those of its rich text), as RRGGBBAA.
		private static readonly Dictionary<string, uint> s_namedColours = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase)
		{
			{ "red", 0xFF0000FF },
			{ "cyan", 0x00FFFFFF },
			{ "blue", 0x0000FFFF },
			{ "darkblue", 0x0000A0FF },
			{ "lightblue", 0xADD8E6FF },
			{ "purple", 0x800080FF },
			{ "yellow", 0xFFFF00FF },
			{ "lime", 0x00FF00FF },
			{ "fuchsia", 0xFF00FFFF },
			{ "white", 0xFFFFFFFF },
			{ "silver", 0xC0C0C0FF },
			{ "grey", 0x808080FF },
			{ "black", 0x000000FF },
			{ "orange", 0xFFA500FF },
			{ "brown", 0xA52A2AFF },
			{ "maroon", 0x800000FF },
			{ "green", 0x008000FF },
			{ "olive", 0x808000FF },
			{ "navy", 0x000080FF },
			{ "teal", 0x008080FF },
			{ "aqua", 0x00FFFFFF },
			{ "magenta", 0xFF00FFFF },
		};

		public static string ToHtmlStringRGBA(Color color)
		{
			return ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2") + ToByte(color.a).ToString("X2");
		}

		// "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name.
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = default(Color);
			if (string.IsNullOrEmpty(htmlString))
			{
				return false;
			}

			uint rgba;
			if (htmlString[0] != '#')
			{
				if (!s_namedColours.TryGetValue(htmlString, out rgba))
				{
					return false;
				}
			}
			else
			{
				string hex = htmlString.Substring(1);
				if (hex.Length == 3 || hex.Length == 4)
				{
					string doubled = string.Empty;
					foreach (char digit in hex)
					{
						doubled += new string(digit, 2);
					}
					hex = doubled;
				}
				if (hex.Length == 6)
				{
					hex += "FF";
				}
				if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out rgba))
				{
					return false;
				}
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
