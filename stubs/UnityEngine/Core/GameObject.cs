// Stand-in for Unity's UnityEngine.GameObject (engine not available here): components, activity and the placeholder rule.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal Transform m_transform;
		internal readonly List<Component> m_components = new List<Component>(2);
		internal bool m_activeSelf = true;
		internal bool m_dontDestroyOnLoad;
		// Made by the stand-in for a missing scene object or prefab: GetComponent adds what is asked for.
		internal bool m_placeholder;
		// A prefab asset (Resources.Load<GameObject>): never in a scene, never awake.
		internal bool m_asset;
		// How deep under the object the stand-in started filling (placeholders only).
		internal int m_fillDepth;
		internal LinkedListNode<GameObject> m_rootNode;

		public GameObject(string name) : this(name, null, false, false, false)
		{
		}

		internal GameObject(string name, Transform parent, bool placeholder, bool asset, bool rectTransform)
		{
			m_name = name ?? string.Empty;
			m_placeholder = placeholder;
			m_asset = asset;
			Transform transform = rectTransform ? new RectTransform() : new Transform();
			transform.m_gameObject = this;
			m_transform = transform;
			m_components.Add(transform);
			if (parent is null)
			{
				if (!asset)
				{
					m_rootNode = Engine.s_roots.AddLast(this);
				}
			}
			else
			{
				transform.m_parent = parent;
				parent.m_children.Add(transform);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; !(t is null); t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
			{
				return;
			}
			Transform parent = m_transform.m_parent;
			bool parentActive = parent is null || parent.m_gameObject.activeInHierarchy;
			m_activeSelf = value;
			if (!parentActive || m_asset || m_destroyed)
			{
				return;
			}
			// Unity also sends OnEnable on activation and OnDisable on deactivation to the enabled
			// behaviours below. This stub only awakes components that have not been awake yet, or
			// stops the coroutines whose objects went inactive.
			if (value)
			{
				Engine.Activated(this);
			}
			else
			{
				Coroutines.StopInactive();
			}
		}

		public T GetComponent<T>()
		{
			List<Component> components = m_components;
			for (int i = 0; i < components.Count; i++)
			{
				if (components[i] is T found)
				{
					return found;
				}
			}
			// Unity's GetComponent never adds anything and gives null when nothing matches. A
			// placeholder instead adds a matching component and returns it.
			if (m_placeholder)
			{
				return (T)(object)AddPlaceholderComponent(typeof(T));
			}
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (includeInactive || activeInHierarchy)
			{
				Component found = FindInChildren(typeof(T), includeInactive);
				if (!(found is null))
				{
					return (T)(object)found;
				}
			}
			if (m_placeholder)
			{
				return (T)(object)AddPlaceholderComponent(typeof(T));
			}
			return default(T);
		}

		private Component FindInChildren(Type type, bool includeInactive)
		{
			List<Component> components = m_components;
			for (int i = 0; i < components.Count; i++)
			{
				if (type.IsInstanceOfType(components[i]))
				{
					return components[i];
				}
			}
			List<Transform> children = m_transform.m_children;
			for (int i = 0; i < children.Count; i++)
			{
				GameObject child = children[i].m_gameObject;
				if (includeInactive || child.m_activeSelf)
				{
					Component found = child.FindInChildren(type, includeInactive);
					if (!(found is null))
					{
						return found;
					}
				}
			}
			return null;
		}

		// The placeholder stands for the missing scene object: it has every component asked for.
		private Component AddPlaceholderComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return type.IsInstanceOfType(m_transform) ? m_transform : null;
			}
			Type concrete = Placeholders.ConcreteComponentType(type);
			return concrete is null ? null : AddComponent(concrete);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_transform is RectTransform))
				{
					m_transform.ChangeToRectTransform();
				}
				return componentType.IsInstanceOfType(m_transform) ? m_transform : null;
			}
			return Engine.AddComponent(this, componentType);
		}
	}
}
