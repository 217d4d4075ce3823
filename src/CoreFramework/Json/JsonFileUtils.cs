using System;

namespace CoreFramework.Json
{
	/// <summary>
	/// Writes data as JSON files
	/// </summary>
	public static class JsonFileUtils
	{
		public static void SaveDataToJsonFile(string path, object data, FileSystem.Location location, Action callback)
		{
			FileSystem.WriteTextFileAsync(JsonWrapper.Serialize(data), path, location, callback);
		}
	}
}
