/*
 * Tracks instances per prefab. m_instancePrefabs maps each instance it creates back to its prefab,
 * and m_despawnedInstances holds a stack of waiting instances for each prefab. Preload and Spawn
 * take from that stack or create new instances, and Despawn pushes an instance back. The pool root
 * exists only after OnCompleteInitialisation has run.
 */
using System.Collections.Generic;
using CoreFramework;
using UnityEngine;

namespace LinkPix
{
	/// <summary>
	/// Keeps instances of prefabs for reuse: despawned instances wait, inactive, under a pool root that outlives the scenes.
	/// Every instance has a name of its own (the cells' controllers are found by it).
	/// </summary>
	public sealed class PoolService : Service
	{
		private const string k_poolRootName = "Pool";
		private const string k_instanceNameFormat = "{0}_{1}";

		public Dictionary<string, CellController> m_cellControllerMap = new Dictionary<string, CellController>();

		private Transform m_poolRoot;
		private readonly Dictionary<GameObject, Stack<GameObject>> m_despawnedInstances = new Dictionary<GameObject, Stack<GameObject>>();
		private readonly Dictionary<GameObject, GameObject> m_instancePrefabs = new Dictionary<GameObject, GameObject>();
		/// <summary>
		/// The counter is shared by all prefabs and never reset, so the third instance ever made
		/// from a prefab named "Cell" might be "Cell_7".
		/// </summary>
		private int m_instanceCount = 0;

		public override void OnCompleteInitialisation()
		{
			GameObject poolRoot = new GameObject(k_poolRootName);
			UnityEngine.Object.DontDestroyOnLoad(poolRoot);
			m_poolRoot = poolRoot.transform;
		}

		public void Preload(GameObject prefab, int amount)
		{
			Stack<GameObject> despawned = GetDespawnedInstances(prefab);
			// Counts only the instances waiting in the pool, not those spawned, so it tops the
			// stack up to the amount.
			while (despawned.Count < amount)
			{
				despawned.Push(CreateInstance(prefab));
			}
		}

		public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
		{
			Stack<GameObject> despawned = GetDespawnedInstances(prefab);
			// The stack hands back the most recently despawned instance first.
			GameObject instance = despawned.Count > 0 ? despawned.Pop() : CreateInstance(prefab);

			instance.transform.position = position;
			instance.transform.rotation = rotation;
			instance.SetActive(true);
			return instance;
		}

		public void Despawn(GameObject instance)
		{
			instance.SetActive(false);
			// With worldPositionStays false, the local transform is kept, and Spawn sets the
			// position again anyway.
			instance.transform.SetParent(m_poolRoot, false);
			// The instance must have been made by this pool, otherwise the dictionary indexer
			// throws KeyNotFoundException.
			m_despawnedInstances[m_instancePrefabs[instance]].Push(instance);
		}

		private Stack<GameObject> GetDespawnedInstances(GameObject prefab)
		{
			Stack<GameObject> despawned;
			if (!m_despawnedInstances.TryGetValue(prefab, out despawned))
			{
				despawned = new Stack<GameObject>();
				m_despawnedInstances.Add(prefab, despawned);
			}
			return despawned;
		}

		private GameObject CreateInstance(GameObject prefab)
		{
			GameObject instance = UnityEngine.Object.Instantiate(prefab, m_poolRoot);
			instance.name = string.Format(k_instanceNameFormat, prefab.name, m_instanceCount++);
			instance.SetActive(false);
			m_instancePrefabs.Add(instance, prefab);
			return instance;
		}
	}
}
