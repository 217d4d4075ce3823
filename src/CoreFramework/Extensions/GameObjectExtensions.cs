/*
 * Unity's overloaded null check also skips destroyed objects.
 */
using UnityEngine;

/// <summary>
/// Null-safe activation of game objects
/// </summary>
public static class GameObjectExtensions
{
	public static void SafeSetActive(this GameObject gameObject, bool active)
	{
		if (gameObject != null)
		{
			gameObject.SetActive(active);
		}
	}

	public static void SafeToggleActive(this GameObject gameObject)
	{
		if (gameObject != null)
		{
			// Flips the object's own active flag, not whether it is active in the hierarchy.
			gameObject.SetActive(!gameObject.activeSelf);
		}
	}
}
