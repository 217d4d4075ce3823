// Stand-in for Unity's UnityEngine.PlayerPrefs (engine not available here): one JSON file, Host.DataPath/PlayerPrefs.json, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		private const string k_file = "PlayerPrefs.json";

		private sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		private static Store s_store;
		private static string s_file;

		public static bool HasKey(string key)
		{
			Store store = Current();
			return store.ints.ContainsKey(key) || store.strings.ContainsKey(key);
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Current().ints.TryGetValue(key, out int value) ? value : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue)
		{
			return Current().strings.TryGetValue(key, out string value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Store store = Current();
			Remove(store, key);
			store.ints[key] = value;
			Write();
		}

		public static void SetString(string key, string value)
		{
			Store store = Current();
			Remove(store, key);
			store.strings[key] = value ?? string.Empty;
			Write();
		}

		public static void DeleteAll()
		{
			s_store = new Store();
			Write();
		}

		public static void Save()
		{
			Write();
		}

		private static void Remove(Store store, string key)
		{
			store.ints.Remove(key);
			store.strings.Remove(key);
		}

		// The store of the current data folder (read again when Host.DataPath changes).
		private static Store Current()
		{
			string file = Path.Combine(Host.DataFolder(null), k_file);
			if (s_store != null && s_file == file)
			{
				return s_store;
			}
			s_file = file;
			s_store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
			return s_store;
		}

		/// <summary>
		/// Unity writes prefs to disk only on Save or at quit, but this stub rewrites the whole
		/// file on every SetInt, SetString and DeleteAll too.
		/// </summary>
		private static void Write()
		{
			Store store = Current();
			string temporary = s_file + ".tmp";
			File.WriteAllText(temporary, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
			File.Move(temporary, s_file, true);
		}
	}
}
