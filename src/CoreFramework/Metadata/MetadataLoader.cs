using System.Collections.Generic;
using UnityEngine;

using CoreFramework.Json;

namespace CoreFramework
{
	/// <summary>
	/// Loads the items of a metadata type. Subclasses set m_dataPath and m_loaderBehaviour in Init().
	/// m_dataPath is a folder under Resources holding one JSON file per item; the file name is the item's id.
	/// </summary>
	public abstract class MetadataLoader<T> where T : class, IMetaDataSerializable, new()
	{
		public readonly Callback OnDataLoaded = new Callback();

		protected string m_dataPath = string.Empty;
		protected LoaderBehaviour m_loaderBehaviour = LoaderBehaviour.LoadAllAtInit;

		private readonly Dictionary<string, T> m_items = new Dictionary<string, T>();

		public T GetItem(string id)
		{
			return m_items.GetValueOrDefault(id);
		}

		public List<T> GetAllItems()
		{
			return new List<T>(m_items.Values);
		}

		internal void Initialise()
		{
			Init();
			if (m_loaderBehaviour == LoaderBehaviour.LoadAllAtInit)
			{
				LoadItems();
			}
			else
			{
				GlobalDirector.WaitForFrame(LoadItems);
			}
		}

		protected virtual void Init()
		{
		}

		/// <summary>
		/// Loads every item, then triggers OnDataLoaded
		/// </summary>
		protected virtual void LoadItems()
		{
			foreach (TextAsset file in Resources.LoadAll<TextAsset>(m_dataPath))
			{
				AddItem(file.name, JsonWrapper.ParseJsonFromTextAsset(file));
			}

			OnDataLoaded.SafeInvoke();
		}

		/// <summary>
		/// Makes an item with the id and deserializes it from the JSON data
		/// </summary>
		protected void AddItem(string id, object data)
		{
			T item = new T();
			item.m_id = id;
			item.Deserialize(data);
			m_items[id] = item;
		}
	}
}
