/*
 * Builds PuzzleControllers from puzzle metadata. The loader is fetched from MetadataService when
 * initialisation completes, so it must run before any CreatePuzzle call. Lookups by list position
 * or by id both end in the overload that takes PuzzleData.
 */
using CoreFramework;
using System.Collections.Generic;

namespace LinkPix
{
    public sealed class PuzzleDataFactory : Factory
    {
        private PuzzleDataLoader m_puzzleDataLoader;

        protected override void OnCompleteInitialisation()
        {
            // The as cast leaves the field null if the registered loader is not a
            // PuzzleDataLoader.
            m_puzzleDataLoader = GlobalDirector.Service<MetadataService>().GetLoader<PuzzleData>() as PuzzleDataLoader;
        }

        public PuzzleController CreatePuzzle(PuzzleView puzzleView, int puzzleIndex)
        {
            List<PuzzleData> puzzles = m_puzzleDataLoader.GetAllItems();
            // The index is a position in the loader's list; a value outside it makes the List
            // indexer throw ArgumentOutOfRangeException.
            PuzzleData puzzle = puzzles[puzzleIndex];
            return CreatePuzzle(puzzleView, puzzle);
        }

        public PuzzleController CreatePuzzle(PuzzleView puzzleView, string puzzleID)
        {
            PuzzleData data = m_puzzleDataLoader.GetItem(puzzleID);
            return CreatePuzzle(puzzleView, data);
        }

        public PuzzleController CreatePuzzle(PuzzleView puzzleView, PuzzleData puzzleData)
        {
            return new PuzzleController(m_ownerDirector, puzzleView, puzzleData);
        }
    }
}
