// Stand-in for Unity's Object.Instantiate (engine not available here): copies objects, components and serialized values, remapping inner references.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent)
		{
			if (!Object.IsAlive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject;
			if (original is Component component)
			{
				source = component.m_gameObject;
			}
			if (source is null)
			{
				Object copy = original.ShallowCopy();
				FieldTable.CopyValues(original, copy, map, 0);
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}

			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone;
			Engine.s_buildDepth++;
			try
			{
				clone = CloneTree(source, parent, map, pairs);
				clone.m_name = source.m_name + "(Clone)";
				foreach (KeyValuePair<Component, Component> pair in pairs)
				{
					FieldTable.CopyValues(pair.Key, pair.Value, map, 0);
				}
			}
			finally
			{
				Engine.s_buildDepth--;
			}
			if (Engine.s_buildDepth == 0 && clone.activeInHierarchy)
			{
				Engine.Activated(clone);
			}
			return map[original];
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(source.m_name, parent, source.m_placeholder, false, source.m_transform is RectTransform);
			go.m_activeSelf = source.m_activeSelf;
			go.m_fillDepth = source.m_fillDepth;
			go.m_transform.CopyValuesFrom(source.m_transform);
			map[source] = go;
			map[source.m_transform] = go.m_transform;

			List<Component> components = source.m_components;
			for (int i = 1; i < components.Count; i++)
			{
				Component original = components[i];
				if (original.m_destroyed)
				{
					continue;
				}
				Component copy = Engine.CreateComponent(go, original.GetType());
				if (original is Behaviour behaviour)
				{
					((Behaviour)copy).m_enabled = behaviour.m_enabled;
				}
				map[original] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(original, copy));
			}

			List<Transform> children = source.m_transform.m_children;
			for (int i = 0; i < children.Count; i++)
			{
				GameObject child = children[i].m_gameObject;
				if (!child.m_destroyed)
				{
					CloneTree(child, go.m_transform, map, pairs);
				}
			}
			return go;
		}
	}
}
