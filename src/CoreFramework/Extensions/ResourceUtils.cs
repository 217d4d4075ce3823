using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// Loads resources and instantiates them in the scene
	/// </summary>
	public static class ResourceUtils
	{
		/// <summary>
		/// A new instance of the prefab at the path (named name when given), or null when there is no such prefab
		/// </summary>
		public static GameObject LoadAndInstantiateGameObject(string path, string name = null)
		{
			GameObject prefab = Resources.Load<GameObject>(path);
			if (prefab == null)
			{
				return null;
			}

			GameObject instance = Object.Instantiate(prefab, null);
			if (name != null)
			{
				instance.name = name;
			}

			return instance;
		}
	}
}
