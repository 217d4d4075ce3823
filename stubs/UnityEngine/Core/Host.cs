// The host side of the Unity stand-in (Unity's player is not available here): scenes, data folder, frames and objects for the player and tests.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Host
	{
		// The data folder (created on demand): persistentDataPath, temporaryCachePath and PlayerPrefs.json live here.
		public static string DataPath { get; set; } = "./save";

		// Where Resources.Load looks (the build copies src/Assets/Resources there).
		internal static string ResourcesPath { get; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		// A scene: one root object per type, named after it, holding that component (its serialized fields filled).
		public static void RegisterScene(string name, params Type[] rootComponents)
		{
			Engine.RegisterScene(name, rootComponents);
		}

		// The loaded scene's name (empty before the first load).
		public static string ActiveScene
		{
			get { return Engine.s_activeScene; }
		}

		// One frame: pending scene load; Time advances; Start; Update; coroutines; LateUpdate; OnGUI; end-of-frame; destroy queue.
		public static void Frame(float deltaTime)
		{
			Engine.Frame(deltaTime);
		}

		// Every live scene object (DontDestroyOnLoad ones too, prefab assets not), depth first in hierarchy order.
		public static IEnumerable<GameObject> Objects
		{
			get { return Engine.SceneObjects(); }
		}

		// The object's components (its Transform first); never adds one.
		public static IReadOnlyList<Component> ComponentsOf(GameObject go)
		{
			return go.m_components.AsReadOnly();
		}

		// The labels that OnGUI drew in the last frame.
		public static IReadOnlyList<string> Labels
		{
			get { return GUI.s_labels; }
		}

		// Set by Application.Quit: the host should stop running frames.
		public static bool QuitRequested { get; internal set; }

		// A folder under the data folder (the data folder itself for null), created when missing.
		internal static string DataFolder(string name)
		{
			string folder = Path.GetFullPath(name == null ? DataPath : Path.Combine(DataPath, name));
			Directory.CreateDirectory(folder);
			return folder;
		}
	}
}
