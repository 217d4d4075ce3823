// Stand-in for Unity UI's UnityEngine.UI.ScrollRect (Unity UI not available here): moves its content by drags and scrolls.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
		}

		[SerializeField] protected RectTransform m_Content;
		[SerializeField] protected MovementType m_MovementType = MovementType.Elastic;

		private bool m_dragging;
		private Vector2 m_pointerStartPosition;
		private Vector3 m_contentStartPosition;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public MovementType movementType
		{
			get { return m_MovementType; }
			set { m_MovementType = value; }
		}

		// As Unity: 0 where the content's left (bottom) edge is on the view's, 1 where its right (top) edge is on the view's.
		// The content is taken to lie in the scroll rect's own space.
		public Vector2 normalizedPosition
		{
			get
			{
				Vector2 viewMin;
				Vector2 contentMin;
				Vector2 hidden = Bounds(out viewMin, out contentMin);
				return new Vector2(Normalized(viewMin.x, contentMin.x, hidden.x), Normalized(viewMin.y, contentMin.y, hidden.y));
			}
			set
			{
				Vector2 viewMin;
				Vector2 contentMin;
				Vector2 hidden = Bounds(out viewMin, out contentMin);
				Vector3 position = m_Content.localPosition;
				m_Content.localPosition = new Vector3(position.x + viewMin.x - value.x * hidden.x - contentMin.x,
					position.y + viewMin.y - value.y * hidden.y - contentMin.y, position.z);
			}
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!enabled)
			{
				return;
			}
			m_dragging = true;
			m_pointerStartPosition = eventData.position;
			m_contentStartPosition = m_Content.localPosition;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_dragging || !enabled)
			{
				return;
			}
			Vector2 delta = eventData.position - m_pointerStartPosition;
			m_Content.localPosition = new Vector3(m_contentStartPosition.x + delta.x, m_contentStartPosition.y + delta.y, m_contentStartPosition.z);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			m_dragging = false;
		}

		// A wheel turned up (positive scrollDelta.y) moves the content down, as in Unity.
		public virtual void OnScroll(PointerEventData data)
		{
			if (!enabled)
			{
				return;
			}
			Vector3 position = m_Content.localPosition;
			m_Content.localPosition = new Vector3(position.x + data.scrollDelta.x, position.y - data.scrollDelta.y, position.z);
		}

		// The view's and the (scaled) content's lower left corners; returns how much of the content the view hides.
		private Vector2 Bounds(out Vector2 viewMin, out Vector2 contentMin)
		{
			Rect view = RequireRectTransform().rect;
			Rect content = m_Content.rect;
			Vector3 position = m_Content.localPosition;
			Vector3 scale = m_Content.localScale;
			viewMin = new Vector2(view.m_XMin, view.m_YMin);
			contentMin = new Vector2(position.x + content.m_XMin * scale.x, position.y + content.m_YMin * scale.y);
			return new Vector2(content.m_Width * scale.x - view.m_Width, content.m_Height * scale.y - view.m_Height);
		}

		private static float Normalized(float viewMin, float contentMin, float hidden)
		{
			if (hidden <= 0f)
			{
				return viewMin > contentMin ? 1f : 0f;
			}
			return (viewMin - contentMin) / hidden;
		}
	}
}
