using System;

namespace CoreFramework
{
	/// <summary>
	/// Helpers for strings
	/// </summary>
	public static class StringExtension
	{
		public static string TrimSpaces(this string text)
		{
			return text.Replace(" ", string.Empty);
		}

		public static bool Matches(this string text, string pattern, StringComparator comparator)
		{
			switch (comparator)
			{
				case StringComparator.StartsWith:
					return text.StartsWith(pattern, StringComparison.Ordinal);
				default:
					return false;
			}
		}

		/// <summary>The text escaped for a URL's query</summary>
		public static string FormatURL(string text)
		{
			return Uri.EscapeDataString(text);
		}
	}
}
