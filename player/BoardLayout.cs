// The LinkPix scene's board, as its scene file lays it out: GridView's grid size (1024 by 1024), the board at the screen's
// centre and its cell holder at the board's lower left corner.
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
			grid.transform.position = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, 0.0f);
			Transform cellHolder = (Transform)typeof(GridView).GetField("m_cellHolder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
			cellHolder.localPosition = new Vector3(-512.0f, -512.0f, 0.0f);
		}
	}
}
