// Stand-in for Unity's UnityEngine.Canvas (engine not available here).
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public float scaleFactor { get; set; } = 1f;
	}
}
