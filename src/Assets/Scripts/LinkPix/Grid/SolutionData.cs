using System.Collections.Generic;

namespace LinkPix
{
    /// <summary>
    /// One path of the puzzle's solution: the cells sharing the start cell's path id
    /// </summary>
    public sealed class SolutionData
    {
        public int m_pathId { get; private set; }
        public CellController m_startCell { get; private set; }
        public List<CellController> m_cells { get; private set; }

        public SolutionData(CellController startCell, List<CellController> cellControllers)
        {
            m_startCell = startCell;
            m_pathId = startCell.m_cellData.m_pathId;
            m_cells = cellControllers.FindAll(cell => cell.m_cellData.m_pathId == m_pathId);
        }
    }
}
