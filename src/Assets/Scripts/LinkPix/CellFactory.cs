/*
 * Builds cell controllers on top of pooled objects. PreloadCells has to run first. It spawns 4500
 * instances, builds a CellController for each, and records it in the pool service's map under the
 * object's name. It then returns every instance to the pool. CreateGridCell later spawns from the
 * pool, finds the controller by name and initialises it with the new data.
 */
using UnityEngine;
using CoreFramework;
using System.Collections.Generic;

namespace LinkPix
{
	public sealed class CellFactory : Factory
	{
		const string k_cellPrefab = "Prefabs/LinkPix/LinkPixCell";

		PoolService m_poolService;

		public CellFactory()
		{
		}

		protected override void OnCompleteInitialisation()
		{
			m_poolService = GlobalDirector.Service<PoolService>();
		}

		public CellController CreateGridCell(CellData cellData, int cellId, GameObject prefab)
		{
			return CreateCell(cellData, cellId, prefab);
		}

		CellController CreateCell(CellData cellData, int cellId, GameObject prefab)
		{
			var cell = m_poolService.Spawn(prefab, Vector3.zero, Quaternion.identity);
			// This lookup depends on the object's name having been recorded during PreloadCells.
			var controller = m_poolService.m_cellControllerMap[cell.name];
			controller.Initialise(cellData, cellId);

			return controller;
		}

        public void PreloadCells(GameObject prefab)
        {
            List<GameObject> spawnedCells = new List<GameObject>();
            var cellCount = 15 * 15 * 10 * 2;

            // All spawns happen before any despawn, so none of the 4500 can be an instance
            // returned earlier in this loop.
            for (int i = 0; i < cellCount; ++i)
            {
                var cell = m_poolService.Spawn(prefab, Vector3.zero, Quaternion.identity);
                var cellView = cell.GetComponentInChildren<CellView>();

                var controller = new CellController(m_ownerDirector, cellView);
                m_poolService.m_cellControllerMap[cell.name] = controller;
                spawnedCells.Add(cell);
            }

            foreach(var cell in spawnedCells)
            {
                m_poolService.Despawn(cell);
            }
        }

        public void Despawn(GameObject cellObject)
        {
            m_poolService.Despawn(cellObject);
        }
	}
}
