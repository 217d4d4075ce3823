using System;

namespace CoreFramework
{
	/// <summary>
	/// Helpers for lists, called statically or as extensions
	/// </summary>
	public static class List
	{
		public static T GetRandom<T>(this System.Collections.Generic.List<T> list)
		{
			return list[Random.Shared.Next(list.Count)];
		}
	}
}
