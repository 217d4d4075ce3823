// The LinkPix scene's board, as its scene file lays it out: GridView's grid size (1024 by 1024), the board at the centre
// of the puzzle view (the canvas, at the screen's centre), its cell holder at the board's lower left corner, and the board
// as the content of its scroll rect, which is also the puzzle view's scroll rect.
using System.Linq;
using System.Reflection;
using LinkPix;
using UnityEngine;

namespace Player
{
	public sealed class BoardLayout : MonoBehaviour
	{
		private void Awake()
		{
			GridView grid = Host.Objects.SelectMany(Host.ComponentsOf).OfType<GridView>().First();
			typeof(GridView).GetField("m_gridSize", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(grid, new Vector2(1024.0f, 1024.0f));
			PuzzleView puzzleView = Host.Objects.SelectMany(Host.ComponentsOf).OfType<PuzzleView>().First();
			puzzleView.transform.position = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, 0.0f);
			grid.transform.localPosition = Vector3.zero;
			puzzleView.m_puzzleScrollRect = grid.m_scrollRect;
			grid.m_scrollRect.content = grid.m_rectTransform = grid.GetComponent<RectTransform>();
			Transform cellHolder = (Transform)typeof(GridView).GetField("m_cellHolder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
			cellHolder.localPosition = new Vector3(-512.0f, -512.0f, 0.0f);
		}
	}
}
