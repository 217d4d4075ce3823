// The MainMenu scene's button to the shop, as its scene file sets it: a SceneChangeButton whose m_sceneEnum is the Shop.
using System.Reflection;
using TelmeLor;
using UnityEngine;

namespace Player
{
	public sealed class ShopButton : MonoBehaviour
	{
		private void Awake()
		{
			SceneChangeButton button = gameObject.AddComponent<SceneChangeButton>();
			typeof(SceneChangeButton).GetField("m_sceneEnum", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(button, GameScenes.Shop);
		}
	}
}
