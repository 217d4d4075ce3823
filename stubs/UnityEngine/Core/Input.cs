// Stand-in for Unity's UnityEngine.Input (engine not available here): the host has no touch screen: no touches (its `call` presses the handlers).
namespace UnityEngine
{
	public sealed class Input
	{
		private static readonly Touch[] s_touches = new Touch[0];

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
