// Stand-in for DOTween's DG.Tweening.TweenExtensions (the package is not available here).
namespace DG.Tweening
{
	public static class TweenExtensions
	{
		// Stops the tween for good; complete: first jumps to its end (callbacks and OnComplete included).
		public static void Kill(this Tween t, bool complete = false)
		{
			t.End(complete);
		}
	}
}
