// Stand-in for the scene and prefab data Unity would load (engine not available here): fills empty serialized fields with placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	internal static class Placeholders
	{
		private const int k_maxDepth = 4;
		private const int k_listSize = 3;
		private const int k_blankSize = 64;

		private enum Kind
		{
			Component,
			OwnComponent,
			GameObject,
			ComponentList,
			GameObjectList,
			Sprite,
			Texture,
			Asset
		}

		private struct FillField
		{
			internal FieldInfo m_field;
			internal Kind m_kind;
			internal Type m_componentType;   // the concrete type to add (Component kinds)
		}

		private static readonly Dictionary<Type, FillField[]> s_fillFields = new Dictionary<Type, FillField[]>();
		private static readonly Dictionary<Type, Type> s_concreteTypes = new Dictionary<Type, Type>();
		private static Texture2D s_blankTexture;

		/// <summary>
		/// In a Unity player a serialized reference that the scene never assigned stays null, but
		/// this stub fills each null field (and each null or empty list) with a new child object, a
		/// component on a child or on the owner, a blank sprite or texture, or a new asset. It
		/// stops at owners k_maxDepth levels down, whose fields stay null as in Unity.
		/// </summary>
		internal static void Fill(Component component)
		{
			GameObject owner = component.m_gameObject;
			if (owner.m_fillDepth >= k_maxDepth)
			{
				return;
			}
			FillField[] fields = FieldsOf(component.GetType());
			for (int i = 0; i < fields.Length; i++)
			{
				FillField fill = fields[i];
				FieldInfo field = fill.m_field;
				object value = field.GetValue(component);
				switch (fill.m_kind)
				{
					case Kind.Component:
						if (value == null)
						{
							field.SetValue(component, ChildComponent(owner, field.Name, fill.m_componentType));
						}
						break;
					case Kind.OwnComponent:
						if (value == null)
						{
							field.SetValue(component, owner.AddComponent(fill.m_componentType));
						}
						break;
					case Kind.GameObject:
						if (value == null)
						{
							// A field named ...Prefab holds a prefab: the one asset of that name, shared as the scenes share it
							field.SetValue(component, field.Name.EndsWith("Prefab", StringComparison.Ordinal) ? Resources.Prefab(field.Name) : Child(owner, field.Name));
						}
						break;
					case Kind.ComponentList:
					case Kind.GameObjectList:
						// Unity would give an unassigned list or array field an empty collection,
						// but here it gets k_listSize (3) placeholder children.
						if (value == null || ((ICollection)value).Count == 0)
						{
							field.SetValue(component, FilledList(owner, field, fill, (IList)value));
						}
						break;
					case Kind.Sprite:
						if (value == null)
						{
							Sprite sprite = BlankSprite();
							sprite.m_name = field.Name;
							field.SetValue(component, sprite);
						}
						break;
					case Kind.Texture:
						if (value == null)
						{
							Texture2D texture = new Texture2D(k_blankSize, k_blankSize);
							texture.m_name = field.Name;
							field.SetValue(component, texture);
						}
						break;
					case Kind.Asset:
						if (value == null)
						{
							Object asset = (Object)Activator.CreateInstance(field.FieldType);
							asset.m_name = field.Name;
							field.SetValue(component, asset);
						}
						break;
				}
			}
		}

		private static object FilledList(GameObject owner, FieldInfo field, FillField fill, IList existing)
		{
			Type type = field.FieldType;
			IList list = type.IsArray
				? Array.CreateInstance(type.GetElementType(), k_listSize)
				: existing ?? (IList)Activator.CreateInstance(type);
			for (int i = 0; i < k_listSize; i++)
			{
				string name = field.Name + "[" + i + "]";
				object item = fill.m_kind == Kind.GameObjectList ? Child(owner, name) : ChildComponent(owner, name, fill.m_componentType);
				if (type.IsArray)
				{
					list[i] = item;
				}
				else
				{
					list.Add(item);
				}
			}
			return list;
		}

		private static GameObject Child(GameObject owner, string name)
		{
			GameObject child = new GameObject(name, owner.m_transform, true, owner.m_asset, true);
			child.m_fillDepth = owner.m_fillDepth + 1;
			return child;
		}

		private static Component ChildComponent(GameObject owner, string name, Type componentType)
		{
			GameObject child = Child(owner, name);
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				return child.m_transform;
			}
			return child.AddComponent(componentType);
		}

		internal static Sprite BlankSprite()
		{
			if (s_blankTexture == null)
			{
				s_blankTexture = new Texture2D(k_blankSize, k_blankSize);
			}
			return Sprite.Create(s_blankTexture, new Rect(0f, 0f, k_blankSize, k_blankSize), new Vector2(0.5f, 0.5f));
		}

		internal static Texture2D BlankTexture()
		{
			return new Texture2D(k_blankSize, k_blankSize);
		}

		private static FillField[] FieldsOf(Type type)
		{
			if (s_fillFields.TryGetValue(type, out FillField[] fields))
			{
				return fields;
			}
			List<FillField> result = new List<FillField>();
			foreach (FieldInfo field in FieldTable.Of(type).m_serialized)
			{
				Type fieldType = field.FieldType;
				Type element = fieldType.IsArray ? fieldType.GetElementType() : FieldTable.IsList(fieldType) ? fieldType.GetGenericArguments()[0] : null;
				Type target = element ?? fieldType;
				FillField fill = new FillField { m_field = field };
				if (target == typeof(GameObject))
				{
					fill.m_kind = element == null ? Kind.GameObject : Kind.GameObjectList;
				}
				else if (typeof(Component).IsAssignableFrom(target))
				{
					// A field whose type the component itself is or derives from, or a director
					// type, is left alone and stays null as Unity leaves it.
					if (target.IsAssignableFrom(type) || IsDirector(target))
					{
						continue;
					}
					fill.m_componentType = typeof(Transform).IsAssignableFrom(target) ? target : ConcreteComponentType(target);
					if (fill.m_componentType == null)
					{
						continue;
					}
					// A pointer handler that another pointer handler holds sits on its object: the same touch reaches both
					bool own = typeof(IEventSystemHandler).IsAssignableFrom(type) && typeof(IEventSystemHandler).IsAssignableFrom(target);
					fill.m_kind = element != null ? Kind.ComponentList : own ? Kind.OwnComponent : Kind.Component;
				}
				else if (element != null)
				{
					continue;
				}
				else if (target == typeof(Sprite))
				{
					fill.m_kind = Kind.Sprite;
				}
				else if (target == typeof(Texture2D) || target == typeof(Texture))
				{
					fill.m_kind = Kind.Texture;
				}
				else if (typeof(Object).IsAssignableFrom(target) && !typeof(ScriptableObject).IsAssignableFrom(target)
					&& !target.IsAbstract && target.GetConstructor(Type.EmptyTypes) != null)
				{
					fill.m_kind = Kind.Asset;
				}
				else
				{
					continue;
				}
				result.Add(fill);
			}
			fields = result.ToArray();
			s_fillFields[type] = fields;
			return fields;
		}

		// A LocalDirector (the scene's own root) is never made for a field.
		private static bool IsDirector(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				if (t.FullName == "CoreFramework.LocalDirector")
				{
					return true;
				}
			}
			return false;
		}

		// The type itself, or for an abstract one the closest concrete subclass beside it; null when none can be added.
		internal static Type ConcreteComponentType(Type type)
		{
			if (type.IsInterface || !typeof(Component).IsAssignableFrom(type) || type.ContainsGenericParameters)
			{
				return null;
			}
			if (!type.IsAbstract)
			{
				return type;
			}
			if (s_concreteTypes.TryGetValue(type, out Type concrete))
			{
				return concrete;
			}
			Type[] types;
			try
			{
				types = type.Assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types.Where(t => t != null).ToArray();
			}
			concrete = types
				.Where(t => !t.IsAbstract && !t.ContainsGenericParameters && type.IsAssignableFrom(t))
				.OrderBy(t => Distance(t, type))
				.ThenBy(t => t.FullName, StringComparer.Ordinal)
				.FirstOrDefault();
			s_concreteTypes[type] = concrete;
			return concrete;
		}

		private static int Distance(Type derived, Type ancestor)
		{
			int distance = 0;
			for (Type t = derived; t != null && t != ancestor; t = t.BaseType)
			{
				distance++;
			}
			return distance;
		}
	}
}
