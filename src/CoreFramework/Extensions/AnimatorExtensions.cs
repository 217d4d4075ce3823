using System;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// Helpers for animators
	/// </summary>
	public static class AnimatorExtensions
	{
		/// <summary>
		/// Plays the state and calls back once it has run its length
		/// </summary>
		public static Coroutine PlayAnimation(this Animator animator, string animationName, Action callback = null)
		{
			animator.Play(animationName);
			return GlobalDirector.WaitFor(animator.GetCurrentAnimatorStateInfo(0).length, callback);
		}
	}
}
