using System;

namespace CoreFramework
{
	/// <summary>
	/// Helpers for strings
	/// </summary>
	public static class StringExtension
	{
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
	}
}
