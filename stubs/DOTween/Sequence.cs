// Stand-in for DOTween's DG.Tweening.Sequence (the package is not available here): intervals and callbacks on a timeline.
using System.Collections.Generic;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		private readonly List<KeyValuePair<float, TweenCallback>> m_callbacks = new List<KeyValuePair<float, TweenCallback>>();
		private float m_duration;
		private int m_nextCallback;

		internal Sequence()
		{
		}

		internal override float Duration { get { return m_duration; } }

		internal void AddInterval(float interval)
		{
			m_duration += interval;
		}

		internal void AddCallback(TweenCallback callback)
		{
			m_callbacks.Add(new KeyValuePair<float, TweenCallback>(m_duration, callback));
		}

		// Calls, in order, each callback whose time has come.
		internal override void ApplyElapsed()
		{
			while (m_active && m_nextCallback < m_callbacks.Count && m_callbacks[m_nextCallback].Key <= m_elapsed)
			{
				TweenCallback callback = m_callbacks[m_nextCallback].Value;
				m_nextCallback++;
				InvokeSafely(callback);
			}
		}
	}
}
