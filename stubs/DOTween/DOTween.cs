// Stand-in for DOTween's DG.Tweening.DOTween (the package is not available here): creates tweens, which start on the next frame.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration,
				(start, end, t) => start + (end - start) * t));
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration,
				(start, end, t) => start + (end - start) * t));
		}

		public static Sequence Sequence()
		{
			return TweenManager.Add(new Sequence());
		}
	}
}
