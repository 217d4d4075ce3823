// Stand-in for Unity UI's UnityEngine.UI.Graphic (Unity UI not available here): holds its colour; nothing is drawn.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Color m_Color = new Color(1f, 1f, 1f, 1f);

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public RectTransform rectTransform
		{
			get { return RequireRectTransform(); }
		}
	}
}
