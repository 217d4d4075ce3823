/*
 * Sets up the puzzle scene: registers its factories when the director wakes, then, once the global
 * services are ready, builds the puzzle from static data set before the scene loads, or from a
 * default index, and republishes the puzzle's completion and exit through static events.
 */
namespace LinkPix
{
	using System;
	using CoreFramework;
	using TelmeLor;
	using UnityEngine;

	public sealed class PuzzleLocalDirector : LocalDirector
	{
		[SerializeField] private PuzzleView		m_puzzleView			= null;
		[SerializeField] private int			m_defaultPuzzle			= 0;

		/// <summary>
		/// Static, so listeners can subscribe without a reference to the scene's director; each
		/// puzzle's own events are forwarded here.
		/// </summary>
		public static event Action		OnPuzzleComplete;
		public static event Action		OnPuzzleExit;

		public static PuzzleData		s_puzzleData			= null;
		public static ThemeData			s_themeData				= null;
		public static int				s_selectedPuzzleIndex	= 0;

		private PuzzleDataFactory		m_puzzleFactory			= null;

		protected override void OnRegisteringLocalServices()
		{
			m_puzzleFactory = m_factorySupplier.RegisterFactory<PuzzleDataFactory>();
			m_factorySupplier.RegisterFactory<CellFactory>();
			m_factorySupplier.RegisterFactory<PowerupFactory>();
		}

		protected override void StartInitialisedState()
		{
			// Puzzle can be overridden by setting PuzzleLocalDirector.s_puzzleData
			PuzzleController puzzle = s_puzzleData != null ? m_puzzleFactory.CreatePuzzle(m_puzzleView, s_puzzleData) : m_puzzleFactory.CreatePuzzle(m_puzzleView, m_defaultPuzzle);
			puzzle.OnPuzzleComplete += () => OnPuzzleComplete.SafeInvoke();
			puzzle.OnPuzzleExit += () => OnPuzzleExit.SafeInvoke();
		}
	}
}
