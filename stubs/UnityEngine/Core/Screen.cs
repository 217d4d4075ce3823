// Stand-in for Unity's UnityEngine.Screen (engine not available here): a 1080x1920 portrait phone screen.
namespace UnityEngine
{
	public sealed class Screen
	{
		private Screen()
		{
		}

		public static int width
		{
			get { return 1080; }
		}

		public static int height
		{
			get { return 1920; }
		}
	}
}
