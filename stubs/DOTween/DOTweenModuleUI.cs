// Stand-in for DOTween's UI module, DG.Tweening.DOTweenModuleUI (the package is not available here).
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTweenModuleUI
	{
		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorMax(this RectTransform target, Vector2 endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<Vector2, Vector2, VectorOptions>(() => target.anchorMax, x => target.anchorMax = x,
				endValue, duration, (start, end, t) => new Vector2(start.x + (end.x - start.x) * t, start.y + (end.y - start.y) * t)));
		}
	}
}
