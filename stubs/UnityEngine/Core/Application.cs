// Stand-in for Unity's UnityEngine.Application (engine not available here): version 1.0.0, data folders under Host.DataPath.
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		private Application()
		{
		}

		public static string version
		{
			get { return "1.0.0"; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get { return Host.DataFolder("persistent"); }
		}

		public static string temporaryCachePath
		{
			get { return Host.DataFolder("cache"); }
		}

		// The host ends its frame loop (Host.QuitRequested).
		public static void Quit()
		{
			Host.QuitRequested = true;
		}

		// No browser here: the URL is logged.
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}
}
