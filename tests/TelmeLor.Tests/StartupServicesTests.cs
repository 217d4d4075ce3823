/*
 * Checks the popup queue, the object pool and the puzzle metadata loader directly, without
 * starting a game. xUnit builds a new instance for each test, so the constructor points the host's
 * data path at a fresh temp folder, registers six services and then calls CompleteInitialisation.
 * Each test then fetches the service it needs with GlobalDirector.Service. Frames steps the host
 * five times so that queued popup changes take effect before the asserts.
 */
using System;
using System.IO;
using System.Linq;

using CoreFramework;
using FrameworkOverlay;
using LinkPix;
using UnityEngine;
using Xunit;

namespace TelmeLor.Tests
{
	/// <summary>The rules of the services that the start runs through: the popup queue, the pool and the puzzles' metadata.</summary>
	public sealed class StartupServicesTests
	{
		public StartupServicesTests()
		{
			Host.DataPath = Path.Combine(Path.GetTempPath(), "TelmeLorServices" + Guid.NewGuid().ToString("N"));
			GlobalDirector.RegisterService<InputService>();
			GlobalDirector.RegisterService<AudioService>();
			GlobalDirector.RegisterService<LocalisationService>();
			GlobalDirector.RegisterService<PopupService>();
			GlobalDirector.RegisterService<PoolService>();
			GlobalDirector.RegisterService<MetadataService>();
			GlobalDirector.CompleteInitialisation();
		}

		private static void Frames()
		{
			for (int i = 0; i < 5; ++i)
			{
				Host.Frame(GameRun.k_frameStep);
			}
		}

		[Fact]
		public void PriorityPopupShowsOnTopAndOthersWaitTheirTurnInOrder()
		{
			PopupService popupService = GlobalDirector.Service<PopupService>();
			PopupView first = popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
			PopupView second = popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
			PopupView priority = popupService.QueuePopup(PopupIdentifiers.k_popupQuestion, true);
			// The priority popup is queued last, yet it is the only one active.
			Assert.Equal(new[] { false, false, true }, new[] { first, second, priority }.Select(p => p.gameObject.activeSelf));

			priority.OnConfirmPressed();
			Frames();
			// Confirming the priority popup brings up the first popup, which was queued earliest,
			// while the second still waits.
			Assert.Equal(new[] { true, false }, new[] { first, second }.Select(p => p.gameObject.activeSelf));

			first.OnConfirmPressed();
			Frames();
			Assert.True(second.gameObject.activeSelf);
		}

		[Fact]
		public void PoolReusesDespawnedInstancesUnderNamesOfTheirOwn()
		{
			PoolService poolService = GlobalDirector.Service<PoolService>();
			GameObject prefab = new GameObject("Cell");
			poolService.Preload(prefab, 2);

			GameObject first = poolService.Spawn(prefab, Vector3.zero, Quaternion.identity);
			GameObject second = poolService.Spawn(prefab, Vector3.zero, Quaternion.identity);
			first.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
			poolService.Despawn(first);

			// Instances spawned from the same prefab get distinct names.
			Assert.NotEqual(first.name, second.name);
			Assert.False(first.activeSelf);
			Assert.Same(first, poolService.Spawn(prefab, Vector3.zero, Quaternion.identity));
			Assert.True(first.activeSelf);
			// The 90-degree turn given before despawning is undone when the instance is spawned
			// again.
			Assert.Equal(0f, first.transform.localEulerAngles.z);
		}

		[Fact]
		public void PuzzlesLoadByThemeInIndexOrderWithTheirColouredCells()
		{
			PuzzleDataLoader loader = GlobalDirector.Service<MetadataService>().GetLoader<PuzzleData>() as PuzzleDataLoader;

			PuzzleData[] hall = loader.GetAllItemsWithTheme("hall").ToArray();
			// The indices are strings, and they come back in the order 1, 2, 3.
			Assert.Equal(new[] { "1", "2", "3" }, hall.Select(p => p.m_index));

			PuzzleData puzzle = hall[1];
			puzzle.Load();
			// hall[1] is the second puzzle, hall_2; after Load it has one cell entry for each
			// square of its width by height grid.
			Assert.Equal(puzzle.m_width * puzzle.m_height, puzzle.m_puzzleCellData.m_cellData.Count);
			// hall_2's metadata gives the palette white, grey and yellow
			string[] palette = { "FFFFFFFF", "404040FF", "FFE066FF" };
			Assert.All(puzzle.m_puzzleCellData.m_cellData, cell => Assert.Equal(palette[cell.m_paletteIndex], ColorUtility.ToHtmlStringRGBA(cell.m_colour)));
		}
	}
}
