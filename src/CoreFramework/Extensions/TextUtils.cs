using System;

namespace CoreFramework
{
	/// <summary>
	/// Helpers for displayed texts
	/// </summary>
	public static class TextUtils
	{
		private const string k_defaultTimeFormat = "{2}:{1:00}:{0:00}";

		/// <summary>
		/// The time formatted with {0} its seconds, {1} its minutes and {2} its whole hours (h:mm:ss by default)
		/// </summary>
		public static string GetTimeString(TimeSpan time, string format = null)
		{
			return string.Format(format ?? k_defaultTimeFormat, time.Seconds, time.Minutes, (int)time.TotalHours);
		}
	}
}
