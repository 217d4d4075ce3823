// Stand-in for Unity's UnityEngine.CanvasGroup (engine not available here).
namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}
