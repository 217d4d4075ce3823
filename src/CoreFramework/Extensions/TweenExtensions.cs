using DG.Tweening;

/// <summary>
/// Null-safe stop of a tween
/// </summary>
public static class TweenExtensions
{
	public static void Stop(this Tween tween, bool complete)
	{
		if (tween != null)
		{
			tween.Kill(complete);
		}
	}
}
