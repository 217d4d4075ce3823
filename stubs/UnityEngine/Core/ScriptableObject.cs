// Stand-in for Unity's UnityEngine.ScriptableObject (engine not available here): a data asset (see Resources for how assets load).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			instance.m_name = string.Empty;
			return instance;
		}
	}
}
