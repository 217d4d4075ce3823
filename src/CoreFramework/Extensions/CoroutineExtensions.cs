using CoreFramework;
using UnityEngine;

/// <summary>
/// Null-safe stop of a coroutine that the GlobalDirector runs
/// </summary>
public static class CoroutineExtensions
{
	public static void Stop(this Coroutine coroutine)
	{
		if (coroutine != null)
		{
			GlobalDirector.StopCoroutine(coroutine);
		}
	}
}
