using System;
using System.Collections;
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
			return GlobalDirector.ExecuteCoroutine(WaitForStateRoutine(animator, callback));
		}

		// The animator enters the played state when it next updates: its length is read a frame later
		private static IEnumerator WaitForStateRoutine(Animator animator, Action callback)
		{
			yield return null;
			yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
			callback.SafeInvoke();
		}
	}
}
