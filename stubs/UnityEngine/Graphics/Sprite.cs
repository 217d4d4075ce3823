// Stand-in for Unity's UnityEngine.Sprite (engine not available here).
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		private Sprite(Texture2D texture, Rect rect)
		{
			this.texture = texture;
			this.rect = rect;
		}

		public Rect rect { get; }
		public Texture2D texture { get; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite(texture, rect);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite(texture, rect);
		}
	}
}
