namespace LinkPix
{
	#region Includes

	using System.Collections.Generic;
	using CoreFramework;

	#endregion

	public sealed class PuzzleDataLoader : MetadataLoader<PuzzleData>
	{
		private const string k_metadataFolder = "Metadata/Puzzles/";

		protected override void Init()
		{
			m_dataPath = k_metadataFolder;
			m_loaderBehaviour = LoaderBehaviour.LoadAllAtInit;
		}

		/// <summary>The puzzles of a theme, by their index in it</summary>
		public List<PuzzleData> GetAllItemsWithTheme(string themeName)
		{
			List<PuzzleData> puzzles = GetAllItems().FindAll(puzzle => puzzle.m_themeName == themeName);
			// Indices are compared as numbers, so 10 follows 9 rather than 1; an index that isn't
			// a whole number makes int.Parse throw.
			puzzles.Sort((a, b) => int.Parse(a.m_index).CompareTo(int.Parse(b.m_index)));
			return puzzles;
		}
	}
}
