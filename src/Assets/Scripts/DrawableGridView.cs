/*
 * Paints a puzzle grid into a point-filtered texture at 12 pixels per cell and shows it as an
 * Image sprite. Initialise must run first: it sizes the texture as a square of the longer puzzle
 * side, caches two solid cell blocks and draws a checkerboard. FillCell, RestoreCell and
 * SetGridCellColour then overwrite single cells and re-upload the texture. Rows are flipped so
 * grid row 0 sits at the top of the drawn area. GetOffset gives the shift that centres a
 * non-square puzzle, and SaveImage writes the texture as a PNG to persistent storage.
 */
using CoreFramework;
using UnityEngine;
using UnityEngine.UI;

namespace LinkPix
{
    public class DrawableGridView : MonoBehaviour
    {
        const string k_screenshotFilePath = "TelmeLorPuzzleProgress.png";
        /// <summary>
        /// Pixel edge of one cell; every grid-to-pixel conversion multiplies by this.
        /// </summary>
        const int k_cellSize = 12;

        [SerializeField] Image m_image;
        Color k_backgroundColour  = new Color(0.95f, 0.85f, 0.7f, 1f);
        Color k_backgroundColour2  = new Color(0.91f, 0.79f, 0.6f, 1f);
        Color k_backgroundTransparent  = new Color(0.0f, 0.0f, 0.0f, 0f);

        int m_width;
        int m_height;
        Vector2 m_gridOffset;
        Texture2D m_gridTexture;
        /// <summary>
        /// Prefilled 12x12 blocks for the two checkerboard shades, reused by RestoreCell so a cell
        /// can be reset without redrawing the grid.
        /// </summary>
        Color[] m_backgroundColours;
        Color[] m_backgroundColours2;
        /// <summary>
        /// Longer of width and height; the texture is m_size cells on each side.
        /// </summary>
        int m_size;

        Vector2 m_gridSize = new Vector2(1024, 1024);
        
        
        public void Initialise(PuzzleData puzzleData)
		{
			m_width = puzzleData.m_width;
			m_height = puzzleData.m_height;
            Debug.Log("Creating grid - x: " + m_width + " y:" + m_height);

            // For a 10x5 puzzle m_size is 10, the texture is 120x120 and m_gridOffset becomes (60,
            // 90): x = 60 - 0, y = 60 + (120 - 60) / 2.
            m_size = Mathf.Max(m_width, m_height);
            int cellSize = k_cellSize;
            m_gridSize = new Vector2(m_size * cellSize, m_size * cellSize);
            m_gridOffset.x = (m_gridSize.x / 2) - ((m_gridSize.x - (m_width * cellSize)) / 2);
            m_gridOffset.y = (m_gridSize.y / 2) + ((m_gridSize.y - (m_height * cellSize)) / 2);
            m_backgroundColours = new Color[cellSize* cellSize];
            for (int i = 0; i < m_backgroundColours.Length; ++i)
            {
                m_backgroundColours[i] = k_backgroundColour;
            }
			
			m_backgroundColours2 = new Color[cellSize* cellSize];
            for (int i = 0; i < m_backgroundColours2.Length; ++i)
            {
                m_backgroundColours2[i] = k_backgroundColour2;
            }

            Color[] transparent = new Color[1024 * 1024];
            for(int i = 0; i < transparent.Length; ++i)
            {
                transparent[i] = k_backgroundTransparent;
            }

            m_gridTexture = new Texture2D((int)m_gridSize.x, (int)m_gridSize.y, TextureFormat.RGBA32, false);
            m_gridTexture.filterMode = FilterMode.Point;

            m_gridTexture.SetPixels(transparent);

            for(int i =0; i < m_height; ++i)
            {
                for(int j =0; j < m_width; ++j)
                {
					// True when i and j share parity, i.e. i + j is even; those cells get the
					// second shade, giving a checkerboard.
					if((j%2 == 0 && i%2 == 0) || (j%2 == 1 && i%2 == 1))
					{
						// Row i is drawn at y = (m_height - 1 - i) * 12, so with height 5 row 0
						// lands at y 48 and row 4 at y 0; cells fill only the bottom m_height * 12
						// pixels.
						m_gridTexture.SetPixels(j * cellSize, m_height * cellSize - cellSize - i * cellSize, cellSize, cellSize, m_backgroundColours2);	
					}
					else
					{
						m_gridTexture.SetPixels(j * cellSize, m_height * cellSize - cellSize - i * cellSize, cellSize, cellSize, m_backgroundColours);	
					}
                }
            }

            // Apply uploads the CPU-side pixels; without it the sprite would not show the new
            // cells.
            m_gridTexture.Apply();

			// Bottom-left pivot and 1 pixel per unit.
			m_image.sprite = Sprite.Create(m_gridTexture, new Rect(0.0f, 0.0f, m_gridTexture.width, m_gridTexture.height), new Vector2(0.0f, 0.0f), 1.0f);
        }

        /// <summary>
        /// Paints the cell at pixel origin (0, 0), the bottom-left cell, which is grid column 0 of
        /// the last row, in opaque red.
        /// </summary>
        public void SetGridCellColour()
        {
            Color[] pixels = new Color[k_cellSize * k_cellSize];
            for(int i = 0; i < pixels.Length; ++i)
            {
                pixels[i] = new Color(1.0f, 0.0f, 0.0f, 1f);
            }

            m_gridTexture.SetPixels(0, 0, k_cellSize, k_cellSize, pixels);
            m_gridTexture.Apply();
        }

        public void FillCell(Vector2 gridPos, Color selectedColour)
        {
            Color[] pixels = new Color[k_cellSize * k_cellSize];
            for(int i = 0; i < pixels.Length; ++i)
            {
                pixels[i] = selectedColour;
            }

			int cellX = (int)gridPos.x * k_cellSize;
			// Same row flip as Initialise, so gridPos uses top-down row numbers: gridPos (2, 0)
			// with height 5 maps to pixel (24, 48).
			int cellY = m_height * k_cellSize - (int)gridPos.y * k_cellSize - k_cellSize;

            m_gridTexture.SetPixels(cellX, cellY, k_cellSize, k_cellSize, pixels);
            m_gridTexture.Apply();
        }

        public void RestoreCell(Vector2 gridPos)
        {
            int x = (int)gridPos.x;
            int y = (int)gridPos.y;
            int cellX = (int)gridPos.x * k_cellSize;
			int cellY = m_height * k_cellSize - (int)gridPos.y * k_cellSize - k_cellSize;

            // Same parity rule as Initialise, so the restored cell gets back its original
            // checkerboard shade.
            if((x%2 == 0 && y%2 == 0) || (x%2 == 1 && y%2 == 1))
            {
                m_gridTexture.SetPixels(cellX, cellY, k_cellSize, k_cellSize, m_backgroundColours2);
            }
            else
            {
                m_gridTexture.SetPixels(cellX, cellY, k_cellSize, k_cellSize, m_backgroundColours);
            }
            
            m_gridTexture.Apply();
        }

		public Vector2 GetOffset()
		{   
			float offset = 0.0f;
			Vector2 imageOffset = new Vector2();
			int minSize = Mathf.Min(m_width, m_height);
			
			// Square puzzles skip this and return zero. Otherwise the shift is half the side
			// difference in cells times 1024 / m_size pixels per cell: a 10x5 puzzle gives offset
			// 2.5 and imageOffset.y = -102.4 * 2.5 = -256.
			if(minSize != m_size)
			{	
				offset = (m_size - minSize)/2.0f;	
				
				// A narrower puzzle shifts along x by a positive amount; a shorter one shifts
				// along y by a negative amount.
				if(minSize == m_width)
				{
					imageOffset.x = (1024f/m_size)*offset;
				}
				else
				{
					imageOffset.y = -(1024f/m_size)*offset;
				}	
			}

			return imageOffset;
		}

		public void SaveImage()
		{
			// The PNG is encoded at once from the current texture; only the write is handed to the
			// asynchronous call, with a null callback.
			FileSystem.WriteBinaryFileAsync(m_gridTexture.EncodeToPNG(), k_screenshotFilePath, FileSystem.Location.Persistent, null);
		}
    }
}
