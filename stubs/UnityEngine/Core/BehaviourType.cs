// Stand-in for Unity's per-script message table (engine not available here): which messages a MonoBehaviour type has.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal sealed class BehaviourType
	{
		private const BindingFlags k_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<Type, BehaviourType> s_types = new Dictionary<Type, BehaviourType>();

		internal readonly MethodInfo m_awake;
		internal readonly MethodInfo m_start;
		internal readonly MethodInfo m_update;
		internal readonly MethodInfo m_lateUpdate;
		internal readonly MethodInfo m_onDestroy;
		internal readonly MethodInfo m_onGUI;

		private BehaviourType(Type type)
		{
			m_awake = Find(type, "Awake");
			m_start = Find(type, "Start");
			m_update = Find(type, "Update");
			m_lateUpdate = Find(type, "LateUpdate");
			m_onDestroy = Find(type, "OnDestroy");
			m_onGUI = Find(type, "OnGUI");
		}

		// Start, Update, LateUpdate or OnGUI: the behaviour takes part in the frame loop.
		internal bool InLoop
		{
			get { return m_start != null || m_update != null || m_lateUpdate != null || m_onGUI != null; }
		}

		internal static BehaviourType Of(Type type)
		{
			if (!s_types.TryGetValue(type, out BehaviourType info))
			{
				info = new BehaviourType(type);
				s_types[type] = info;
			}
			return info;
		}

		// The most-derived declaration (any access), as Unity picks it.
		private static MethodInfo Find(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo method = t.GetMethod(name, k_flags, null, Type.EmptyTypes, null);
				if (method != null && !method.IsAbstract && !method.ContainsGenericParameters)
				{
					return IsEmpty(method) ? null : method;
				}
			}
			return null;
		}

		// A body that does nothing (e.g. UIBehaviour's Awake hook) need not be called.
		private static bool IsEmpty(MethodInfo method)
		{
			byte[] il = method.GetMethodBody()?.GetILAsByteArray();
			if (il == null || il.Length > 2 || method.ReturnType != typeof(void))
			{
				return false;
			}
			foreach (byte code in il)
			{
				if (code != 0x00 && code != 0x2A)
				{
					return false;
				}
			}
			return true;
		}
	}
}
