using System.Collections.Generic;

using CoreFramework.Json;

namespace CoreFramework
{
	/// <summary>
	/// Caches each ISavable in a file of the data folder named after its type, read back when it registers
	/// </summary>
	public sealed class SaveService : Service
	{
		private const string k_fileFormat = "Save/{0}.json";

		private readonly List<ISavable> m_savables = new List<ISavable>();

		public void RegisterCaching(ISavable savable)
		{
			m_savables.AddUnique(savable);
			Load(savable);
		}

		public void Save(ISavable savable)
		{
			FileSystem.WriteTextFile(JsonWrapper.Serialize(savable.Serialize()), GetPath(savable), FileSystem.Location.Persistent);
		}

		/// <summary>
		/// Reads every registered savable back from its file
		/// </summary>
		public void LoadCachedData()
		{
			foreach (ISavable savable in new List<ISavable>(m_savables))
			{
				Load(savable);
			}
		}

		private void Load(ISavable savable)
		{
			string json = FileSystem.ReadTextFile(GetPath(savable), FileSystem.Location.Persistent);
			if (json != null)
			{
				savable.Deserialize(JsonWrapper.Deserialize(json));
			}
		}

		private static string GetPath(ISavable savable)
		{
			return string.Format(k_fileFormat, savable.GetType().Name);
		}
	}
}
