/*
 * Sizes and positions the puzzle board. Initialise divides the serialized grid size by the larger
 * of the puzzle's width and height, so cells stay square and the longer side fills the area. It
 * then parents, scales and places each cell view row by row, with row 0 at the top, after setting
 * up the drawable grid. OnGridScroll clamps the board's position to a range that grows with its
 * scale.
 */
using System.Collections.Generic;
using CoreFramework;
using UnityEngine;
using UnityEngine.UI;

namespace LinkPix {
    public class GridView : MonoBehaviour
    {
        private const int k_cellSize = 12;
        private const string k_imagePathFormat = "Images/Boards/background_{0}";

        [SerializeField]
        public GameObject m_cellPrefab;

        [SerializeField]
        private Vector2 m_gridSize;
        [SerializeField]
        private Transform m_cellHolder;

        [SerializeField]
        public PinchScrollRect m_scrollRect;

        [SerializeField]
        public GameObject m_ceremonyHolder;

        [SerializeField]
        public Image m_boardImage;

        [SerializeField]
        public RectTransform m_boardMask;

        [SerializeField]
        public DrawableGridView m_drawableGrid;

        [SerializeField]
        public RectTransform m_rectTransform;

        [SerializeField]
        private RectTransform m_boardPosition;

        private Vector2 m_gridOffset;

        public Vector2 m_cellSize;
        private int m_width;
        private int m_height;

        public void Initialise(List<CellController> cellControllers, PuzzleData puzzleData)
        {
            m_drawableGrid.Initialise(puzzleData);
            m_width = puzzleData.m_width;
            m_height = puzzleData.m_height;
            int maxSize = Mathf.Max(m_width, m_height);
            // Example: with m_gridSize (240,240) and a 10x5 puzzle, maxSize is 10 and each cell is
            // 24, so the board is 240 wide and 120 tall.
            Vector2 cellSize = new Vector2(m_gridSize.x / maxSize, m_gridSize.y / maxSize);
            m_cellSize = cellSize;
            m_boardMask.sizeDelta = new Vector2(m_width * cellSize.x, m_height * cellSize.x);
            m_boardPosition.localPosition = m_gridOffset;
            Vector2 halfBoardSize = new Vector2(m_width * cellSize.x / 2f, m_height * cellSize.y / 2f);
            int index = 0;
            for(int y = 0; y < m_height; y++)
            {
                for(int x = 0; x < m_width; x++)
                {
                    // Centre of the cell with y counted down from the top. With 24-unit cells,
                    // cell (2,0) lands at x = 2*24 + 12 = 60 and y = 240 - 0 + 12 - 24 = 228.
                    Vector2 pos = new Vector2(x * cellSize.x + cellSize.x/2f, m_gridSize.y - y * cellSize.y + cellSize.y/2f - cellSize.y);
                    // cellControllers must be in the same row-major order used to create them.
                    var cell = cellControllers[index++];
                    cell.m_cellView.transform.SetParent(m_cellHolder, false);
                    // Scale is relative to k_cellSize, so a 24-unit cell gets scale 2. The x size
                    // is used for both axes, since cells are square.
                    cell.m_cellView.transform.localScale = new Vector3(cellSize.x/k_cellSize, cellSize.x/k_cellSize);
                    cell.m_cellView.m_cellScale = cell.m_cellView.transform.localScale;
                    cell.m_cellView.transform.localPosition = pos;
                    cell.m_cellView.m_parentTransform = transform;
                    cell.m_cellView.m_visibleBoardSize = halfBoardSize;
                }
            }
            // The final board position comes from the drawable grid's offset, set after the
            // drawable grid is initialised.
            m_boardPosition.localPosition = m_drawableGrid.GetOffset();
        }

        private void OnDrawGizmos()
        {
            Gizmos.DrawWireCube(transform.position, m_gridSize);
        }

        /// <summary>
        /// Clamps the rect's current local position to x in ±352 and y in ±418, each times the
        /// current scale, and writes it back. At scale 2, for example, x is limited to ±704.
        /// </summary>
        public void OnGridScroll(Vector2 newPos)
        {
            Vector3 localPos = m_rectTransform.localPosition;
            Vector3 localScale = m_rectTransform.localScale;
            if(localPos.x > 352 * localScale.x)
            {
                localPos.x = 352 * localScale.x;
            }
            else if (localPos.x < -352 * localScale.x)
            {
                localPos.x = -352 * localScale.x;
            }

            if(localPos.y < -418 * localScale.y)
            {
                localPos.y = -418 * localScale.y;
            }
            else if(localPos.y > 418 * localScale.y)
            {
                localPos.y = 418 * localScale.y;
            }
            transform.GetComponent<RectTransform>().localPosition = localPos;
        }
    }
}
