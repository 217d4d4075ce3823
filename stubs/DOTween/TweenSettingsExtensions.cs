// Stand-in for DOTween's DG.Tweening.TweenSettingsExtensions (the package is not available here).
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			// DOTween leaves a null or killed tween alone; this stub doesn't.
			t.m_onComplete = action;
			return t;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.AddInterval(interval);
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			s.AddCallback(callback);
			return s;
		}
	}
}
