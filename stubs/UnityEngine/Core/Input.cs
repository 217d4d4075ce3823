// Stand-in for Unity's UnityEngine.Input (engine not available here): no touches unless the host sets them (Host.SetTouches).
namespace UnityEngine
{
	public sealed class Input
	{
		internal static Touch[] s_touches = new Touch[0];

		private Input()
		{
		}

		public static int touchCount
		{
			get { return s_touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return s_touches[index];
		}
	}
}
