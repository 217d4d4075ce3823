// Stand-in for DOTween's DG.Tweening.Core.TweenerCore (the package is not available here): moves a value from where it is
// when the tween starts to an end value, linearly.
using System;
using UnityEngine;

namespace DG.Tweening.Core
{
	public class TweenerCore<T1, T2, TOptions> : Tweener where TOptions : struct
	{
		private readonly DOGetter<T1> m_getter;
		private readonly DOSetter<T1> m_setter;
		private readonly T2 m_endValue;
		private readonly float m_duration;
		private readonly Func<T1, T2, float, T1> m_interpolate;
		private bool m_started;
		private T1 m_startValue;

		internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> interpolate)
		{
			m_getter = getter;
			m_setter = setter;
			m_endValue = endValue;
			m_duration = duration;
			m_interpolate = interpolate;
		}

		internal override float Duration { get { return m_duration; } }

		// As DOTween's safe mode: a missing target kills the tween (no OnComplete).
		internal override void ApplyElapsed()
		{
			try
			{
				if (!m_started)
				{
					m_startValue = m_getter();
					m_started = true;
				}
				float t = m_duration > 0f ? m_elapsed / m_duration : 1f;
				m_setter(m_interpolate(m_startValue, m_endValue, t));
			}
			catch (Exception e)
			{
				m_active = false;
				Debug.LogWarning("DOTween: target or field is missing/null ► " + e.Message);
			}
		}
	}
}
