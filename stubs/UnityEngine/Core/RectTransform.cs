// Stand-in for Unity's UnityEngine.RectTransform (engine not available here): a transform with a size; nothing lays it out.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);
		internal Vector2 m_sizeDelta = new Vector2(100f, 100f);

		internal RectTransform()
		{
		}

		public Vector2 anchorMax
		{
			get { return m_anchorMax; }
			set { m_anchorMax = value; }
		}

		public Vector2 sizeDelta
		{
			get { return m_sizeDelta; }
			set { m_sizeDelta = value; }
		}

		// In local space, around the pivot.
		public Rect rect
		{
			// Unity adds the anchors' spread over the parent to sizeDelta, but here rect is
			// sizeDelta alone.
			get { return new Rect(-m_pivot.x * m_sizeDelta.x, -m_pivot.y * m_sizeDelta.y, m_sizeDelta.x, m_sizeDelta.y); }
		}

		// Bottom-left, top-left, top-right, bottom-right, in world space.
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			// Unlike Unity, rotation is not applied: only position and lossy scale move the
			// corners.
			Vector3 origin = position;
			Vector3 scale = LossyScale();
			Rect local = rect;
			float left = local.m_XMin;
			float bottom = local.m_YMin;
			float right = left + local.m_Width;
			float top = bottom + local.m_Height;
			fourCornersArray[0] = origin + Multiply(scale, new Vector3(left, bottom, 0f));
			fourCornersArray[1] = origin + Multiply(scale, new Vector3(left, top, 0f));
			fourCornersArray[2] = origin + Multiply(scale, new Vector3(right, top, 0f));
			fourCornersArray[3] = origin + Multiply(scale, new Vector3(right, bottom, 0f));
		}

		internal override void CopyValuesFrom(Transform other)
		{
			base.CopyValuesFrom(other);
			if (other is RectTransform rectTransform)
			{
				m_anchorMax = rectTransform.m_anchorMax;
				m_pivot = rectTransform.m_pivot;
				m_sizeDelta = rectTransform.m_sizeDelta;
			}
		}
	}
}
