// Stand-in for Unity's UnityEngine.SerializeField (engine not available here): marks a private field as scene/prefab data.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
