// Stand-in for Unity's UnityEngine.PropertyAttribute (engine not available here): base of inspector attributes.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}
}
