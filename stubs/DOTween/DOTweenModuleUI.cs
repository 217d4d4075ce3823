// Stand-in for DOTween's UI module, DG.Tweening.DOTweenModuleUI (the package is not available here).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTweenModuleUI
	{
		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			TweenerCore<Vector2, Vector2, VectorOptions> tween = new TweenerCore<Vector2, Vector2, VectorOptions>(() => target.anchorMax, x => target.anchorMax = x,
				endValue, duration, (start, end, t) =>
				{
					Vector2 value = new Vector2(start.x + (end.x - start.x) * t, start.y + (end.y - start.y) * t);
					return snapping ? new Vector2((float)Math.Round(value.x), (float)Math.Round(value.y)) : value;
				});
			TweenManager.Add(tween);
			return tween;
		}
	}
}
