using System;
using System.Collections.Generic;

using CoreFramework.Json;

namespace CoreFramework
{
	/// <summary>
	/// Helpers for dictionaries
	/// </summary>
	public static class DictionaryUtils
	{
		public static void AddOrUpdate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
		{
			dictionary[key] = value;
		}

		public static void AddOrUpdate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, Dictionary<TKey, TValue> other)
		{
			foreach (KeyValuePair<TKey, TValue> pair in other)
			{
				dictionary[pair.Key] = pair.Value;
			}
		}

		public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
		{
			TValue value;
			return dictionary.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static DateTime GetDateTime(this Dictionary<string, object> dictionary, string key)
		{
			return JsonWrapper.AsDateTime(dictionary[key]);
		}

		/// <summary>
		/// The value as a number; a missing key throws when required, else gives 0
		/// </summary>
		public static int GetInt(this Dictionary<string, object> dictionary, string key, bool required = true)
		{
			return (required ? dictionary[key] : dictionary.GetValueOrDefault(key)).AsInt();
		}

		/// <summary>
		/// The value as a flag; a missing key throws when required, else gives false
		/// </summary>
		public static bool GetBool(this Dictionary<string, object> dictionary, string key, bool required = true)
		{
			return (required ? dictionary[key] : dictionary.GetValueOrDefault(key)).AsBool();
		}
	}
}
