// Stand-in for Unity's UnityEngine.SystemInfo (engine not available here): the device ID is made once and kept in the data folder;
// the device model is this machine's (its product name, or its name when it has none).
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class SystemInfo
	{
		private const string k_file = "DeviceIdentifier.txt";
		private const string k_modelFile = "/sys/devices/virtual/dmi/id/product_name";
		private static string s_identifier;
		private static string s_identifierFile;

		private SystemInfo()
		{
		}

		public static string deviceModel
		{
			get { return File.Exists(k_modelFile) ? File.ReadAllText(k_modelFile).Trim() : Environment.MachineName; }
		}

		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Host.DataFolder(null), k_file);
				if (s_identifier != null && s_identifierFile == file)
				{
					return s_identifier;
				}
				string identifier = File.Exists(file) ? File.ReadAllText(file).Trim() : string.Empty;
				if (identifier.Length == 0)
				{
					identifier = Guid.NewGuid().ToString("N");
					File.WriteAllText(file, identifier);
				}
				s_identifier = identifier;
				s_identifierFile = file;
				return identifier;
			}
		}
	}
}
