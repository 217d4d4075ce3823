/*
 * Builds a checkerboard background for a puzzle in one pass, into a fixed 1024x1024 texture shown
 * as an Image sprite. Cell size comes from the longer puzzle side so the whole grid fits, and
 * cells are laid out from the bottom-left with row 0 at the bottom. Only the dimensions and offset
 * are kept after Initialise, so a new puzzle needs another Initialise call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LinkPix
{
    public class DynamicBackgroundView : MonoBehaviour
    {
        [SerializeField] public Image m_image;
        Color k_backgroundColour  = new Color(0.95f, 0.85f, 0.7f, 1f);
        Color k_backgroundColour2  = new Color(0.91f, 0.79f, 0.6f, 1f);
        Color k_backgroundTransparent  = new Color(0.0f, 0.0f, 0.0f, 0f);

        int m_width;
        int m_height;
        Vector2 m_gridOffset;
        Vector2 m_gridSize = new Vector2(1024, 1024);

        public void Initialise(PuzzleData puzzleData)
		{
			m_width = puzzleData.m_width;
			m_height = puzzleData.m_height;
			int size = Mathf.Max(m_width, m_height);

			Debug.Log("Grid Dimensions: " + m_width + "," + m_height);

            // Integer division truncates: a longer side of 10 gives 102-pixel cells, so the grid
            // covers 1020 pixels and leaves a thin strip at the far edge.
            int cellSize = (int)(m_gridSize.x/size);
			Debug.Log("Cellsize: " + cellSize);
            // For a 10x5 puzzle with 102-pixel cells, x = 512 - (1024 - 1020) / 2 = 510 and y =
            // 512 + (1024 - 510) / 2 = 769.
            m_gridOffset.x = (m_gridSize.x / 2) - ((m_gridSize.x - (m_width * cellSize)) / 2);
            m_gridOffset.y = (m_gridSize.y / 2) + ((m_gridSize.y - (m_height * cellSize)) / 2);

			//compile background textures
            Color[] backgroundColours = new Color[cellSize* cellSize];
            for (int i = 0; i < backgroundColours.Length; ++i)
            {
                backgroundColours[i] = k_backgroundColour;
            }
			
			Color[] backgroundColours2 = new Color[cellSize* cellSize];
            for (int i = 0; i < backgroundColours2.Length; ++i)
            {
                backgroundColours2[i] = k_backgroundColour2;
            }
     
            Color[] transparent = new Color[1024 * 1024];
            for(int i = 0; i < transparent.Length; ++i)
            {
                transparent[i] = k_backgroundTransparent;
            }

            // Created with the constructor's default format, at the same size as the transparent
            // fill array.
            Texture2D gridTexture = new Texture2D(1024, 1024);
            gridTexture.SetPixels(transparent);

           	// Offsets in whole cells, here feeding only the log lines below: 510 / 102 = 5 and 769
           	// / 102 = 7.
           	int offsetX = (int)m_gridOffset.x/cellSize;
			int offsetY = (int)m_gridOffset.y/cellSize;

			Debug.Log("GridOffset: " + m_gridOffset.x + ":" + m_gridOffset.y);
			Debug.Log("offset: " + offsetX + ":" + offsetY);
            for(int i = 0; i < m_height; ++i)
            {
                for(int j = 0; j < m_width; ++j)
                {
					if((j%2 == 0 && i%2 == 0) || (j%2 == 1 && i%2 == 1))
					{
						// Rows are not flipped here, so row i sits at y = i * cellSize counting up
						// from the bottom edge.
						gridTexture.SetPixels(j * cellSize, i * cellSize, cellSize, cellSize, backgroundColours2);	
					}
					else
					{
						gridTexture.SetPixels(j * cellSize, i * cellSize, cellSize, cellSize, backgroundColours);	
					}
                }
            }
            
            gridTexture.Apply();

			// Bottom-left pivot and 1 pixel per unit, covering the whole texture, transparent
			// margin included.
			m_image.sprite = Sprite.Create(gridTexture, new Rect(0.0f, 0.0f, gridTexture.width, gridTexture.height), new Vector2(0.0f, 0.0f), 1.0f);
        }
    }
}
