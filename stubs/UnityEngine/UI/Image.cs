// Stand-in for Unity UI's UnityEngine.UI.Image (Unity UI not available here): holds its sprite; nothing is drawn.
using UnityEngine;

namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField] protected Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		// The sprite's size in pixels (one sprite pixel per canvas unit).
		public void SetNativeSize()
		{
			if (m_Sprite != null)
			{
				rectTransform.sizeDelta = m_Sprite.rect.size;
			}
		}
	}
}
