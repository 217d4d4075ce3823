// Stand-in for Unity's UnityEngine.Sprite (engine not available here).
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		private Sprite(Rect rect)
		{
			this.rect = rect;
		}

		public Rect rect { get; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			// Drops texture and pivot, which Unity's sprite keeps.
			return new Sprite(rect);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite(rect);
		}
	}
}
