/*
 * Coroutine helper: plays an Animator state from time zero on the given layer, then yields until
 * the state completes one full cycle or the layer switches to another state.
 */
using System.Collections;
using UnityEngine;

namespace AlreNor.Tools.Extensions
{
	public static class AnimatorUtils
	{
		public static IEnumerator PlayAndWaitAnimationEnd(this Animator animator, string stateName, int layerIndex = 0)
		{
			animator.Play(stateName, layerIndex, 0f);

			// Wait until stateName animation start. Needed on Slow device (FPS < 20)
			yield return null;
			yield return new WaitUntil(() =>
			{
				return animator.GetCurrentAnimatorStateInfo(layerIndex).normalizedTime >= 1f
					|| !animator.GetCurrentAnimatorStateInfo(layerIndex).IsName(stateName);
			});

		}
	}
}
