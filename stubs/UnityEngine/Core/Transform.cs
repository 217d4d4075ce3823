// Stand-in for Unity's UnityEngine.Transform (engine not available here): the hierarchy, positions, rotations (as Euler angles) and scales.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		internal Vector3 m_localScale = new Vector3(1f, 1f, 1f);
		internal Vector3 m_localEulerAngles;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localEulerAngles; }
			set { m_localEulerAngles = value; }
		}

		public Vector3 position
		{
			get
			{
				if (m_parent is null)
				{
					return m_localPosition;
				}
				// The parent's rotation is ignored, so the local position is only scaled, whereas
				// Unity also rotates it by the parent's world rotation.
				return m_parent.position + Multiply(m_parent.LossyScale(), m_localPosition);
			}
			set
			{
				m_localPosition = m_parent is null ? value : Divide(value - m_parent.position, m_parent.LossyScale());
			}
		}

		// The world rotation: the Euler angles added up the hierarchy (the UI turns about z alone).
		public Quaternion rotation
		{
			get { return new Quaternion(m_parent is null ? m_localEulerAngles : m_parent.rotation.m_eulerAngles + m_localEulerAngles); }
			set { m_localEulerAngles = m_parent is null ? value.m_eulerAngles : value.m_eulerAngles - m_parent.rotation.m_eulerAngles; }
		}

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, m_parent))
			{
				return;
			}
			for (Transform t = parent; !(t is null); t = t.m_parent)
			{
				if (ReferenceEquals(t, this))
				{
					Debug.LogError("Cannot make a transform a child of itself or of its own children");
					return;
				}
			}

			GameObject go = m_gameObject;
			bool wasActive = go.activeInHierarchy;
			Vector3 worldPosition = position;
			Vector3 worldScale = LossyScale();

			Detach();
			if (parent is null)
			{
				if (!go.m_asset)
				{
					go.m_rootNode = Engine.s_roots.AddLast(go);
				}
			}
			else
			{
				m_parent = parent;
				parent.m_children.Add(this);
			}

			// Only position and scale are kept; the local Euler angles stay as they were, while
			// Unity also keeps the world rotation.
			if (worldPositionStays)
			{
				position = worldPosition;
				m_localScale = m_parent is null ? worldScale : Divide(worldScale, m_parent.LossyScale());
			}

			if (go.m_asset || go.m_destroyed)
			{
				return;
			}
			bool isActive = go.activeInHierarchy;
			if (isActive && !wasActive)
			{
				Engine.Activated(go);
			}
			else if (wasActive && !isActive)
			{
				Coroutines.StopInactive();
			}
		}

		// The child of that name; on a placeholder (the missing scene or prefab) a placeholder child when it has none.
		public Transform Find(string name)
		{
			// Only direct children are matched, by exact name; Unity's Find also takes a path such
			// as "a/b" down to grandchildren.
			foreach (Transform child in m_children)
			{
				if (child.m_gameObject.name == name)
				{
					return child;
				}
			}
			return m_gameObject.m_placeholder ? new GameObject(name, this, true, m_gameObject.m_asset, true).m_transform : null;
		}

		public int GetSiblingIndex()
		{
			if (!(m_parent is null))
			{
				return m_parent.m_children.IndexOf(this);
			}
			int index = 0;
			for (LinkedListNode<GameObject> node = Engine.s_roots.First; node != null; node = node.Next, index++)
			{
				if (ReferenceEquals(node.Value, m_gameObject))
				{
					return index;
				}
			}
			return 0;
		}

		public void SetSiblingIndex(int index)
		{
			if (!(m_parent is null))
			{
				List<Transform> siblings = m_parent.m_children;
				siblings.Remove(this);
				siblings.Insert(System.Math.Clamp(index, 0, siblings.Count), this);
				return;
			}
			LinkedListNode<GameObject> rootNode = m_gameObject.m_rootNode;
			if (rootNode == null)
			{
				return;
			}
			LinkedList<GameObject> roots = Engine.s_roots;
			roots.Remove(rootNode);
			LinkedListNode<GameObject> before = roots.First;
			for (int i = 0; i < index && before != null; i++)
			{
				before = before.Next;
			}
			if (before == null)
			{
				roots.AddLast(rootNode);
			}
			else
			{
				roots.AddBefore(before, rootNode);
			}
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		// Leaves the parent (or the scene's roots).
		internal void Detach()
		{
			if (!(m_parent is null))
			{
				List<Transform> siblings = m_parent.m_children;
				int index = siblings.LastIndexOf(this);
				if (index >= 0)
				{
					siblings.RemoveAt(index);
				}
				m_parent = null;
			}
			else if (m_gameObject.m_rootNode != null)
			{
				Engine.s_roots.Remove(m_gameObject.m_rootNode);
				m_gameObject.m_rootNode = null;
			}
		}

		internal Transform RootTransform()
		{
			Transform t = this;
			while (!(t.m_parent is null))
			{
				t = t.m_parent;
			}
			return t;
		}

		internal Vector3 LossyScale()
		{
			return m_parent is null ? m_localScale : Multiply(m_parent.LossyScale(), m_localScale);
		}

		internal virtual void CopyValuesFrom(Transform other)
		{
			m_localPosition = other.m_localPosition;
			m_localScale = other.m_localScale;
		}

		// As AddComponent<RectTransform>() on an object with a plain Transform: the RectTransform takes its place.
		internal void ChangeToRectTransform()
		{
			RectTransform rect = new RectTransform();
			rect.m_gameObject = m_gameObject;
			rect.CopyValuesFrom(this);
			rect.m_parent = m_parent;
			if (!(m_parent is null))
			{
				List<Transform> siblings = m_parent.m_children;
				siblings[siblings.IndexOf(this)] = rect;
			}
			rect.m_children.AddRange(m_children);
			foreach (Transform child in m_children)
			{
				child.m_parent = rect;
			}
			m_gameObject.m_components[0] = rect;
			m_gameObject.m_transform = rect;
			m_destroyed = true;
		}

		internal static Vector3 Multiply(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		internal static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}
}
