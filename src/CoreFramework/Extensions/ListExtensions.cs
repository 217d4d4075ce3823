using System.Collections.Generic;

namespace CoreFramework
{
	/// <summary>
	/// Helpers for lists
	/// </summary>
	public static class ListExtensions
	{
		public static void AddUnique<T>(this List<T> list, T item)
		{
			// Contains compares with Equals and scans the whole list.
			if (!list.Contains(item))
			{
				list.Add(item);
			}
		}

		public static T GetFirst<T>(this List<T> list)
		{
			// An empty list gives default(T): null for references and 0 for numbers.
			return list.Count > 0 ? list[0] : default(T);
		}
	}
}
