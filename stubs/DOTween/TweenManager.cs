// Part of the stand-in for DOTween (the package is not available here): the live tweens, advanced once a frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
	internal static class TweenManager
	{
		private static readonly List<Tween> s_tweens = new List<Tween>();
		private static DOTweenComponent s_component;

		// As DOTween: its updater lives on a "[DOTween]" object made on first use and kept across scenes.
		internal static T Add<T>(T tween) where T : Tween
		{
			if (s_component == null)
			{
				GameObject go = new GameObject("[DOTween]");
				s_component = go.AddComponent<DOTweenComponent>();
				Object.DontDestroyOnLoad(go);
			}
			s_tweens.Add(tween);
			return tween;
		}

		// Tweens made during this update start on the next one.
		internal static void Update(float deltaTime)
		{
			foreach (Tween tween in s_tweens.ToArray())
			{
				if (tween.m_active)
				{
					tween.Advance(deltaTime);
				}
			}
			s_tweens.RemoveAll(tween => !tween.m_active);
		}
	}
}
