// Stand-in for DOTween's DG.Tweening.Tween (the package is not available here): a timed animation advanced each frame.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal TweenCallback m_onComplete;
		internal bool m_active = true;
		internal float m_elapsed;

		internal abstract float Duration { get; }

		// Applies the state at m_elapsed (clamped to the duration).
		internal abstract void ApplyElapsed();

		internal void Advance(float deltaTime)
		{
			m_elapsed = Math.Min(m_elapsed + deltaTime, Duration);
			ApplyElapsed();
			if (m_active && m_elapsed >= Duration)
			{
				m_active = false;
				InvokeSafely(m_onComplete);
			}
		}

		internal void End(bool complete)
		{
			if (!m_active)
			{
				return;
			}
			if (complete)
			{
				Advance(Duration);
			}
			m_active = false;
		}

		// As DOTween's safe mode: an error in a callback is reported and the tween goes on.
		internal static void InvokeSafely(TweenCallback callback)
		{
			if (callback == null)
			{
				return;
			}
			try
			{
				callback();
			}
			catch (Exception e)
			{
				Debug.LogWarning("DOTween: an error inside a tween callback was taken care of ► " + e);
			}
		}
	}
}
