/*
 * Plays a particle burst for each collected coin and shows a combined "+amount" popup. Each coin
 * adds 90000 and restarts the delay, so coins collected less than minimumDelay apart are shown as
 * one sum.
 */
using AlreNor.Tools.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay
{
	public class MoneyCollectionFx : MonoBehaviour
	{
		[SerializeField] private ParticleSystem fx;
		[SerializeField] private Animator coinWonAnimator;
		[SerializeField] private float minimumDelay;
		
		private int collectedCoins = 0;
		
		public void OnCoinCollected()
		{
			SpawnParticles();
			CountCoins();
		}

		private void CountCoins()
		{
			collectedCoins += 90000;

			StopAllCoroutines();
			StartCoroutine(TriggerFx());
		}

		private IEnumerator TriggerFx()
		{
			yield return new WaitForSeconds(minimumDelay);
			coinWonAnimator.GetComponentInChildren<Text>(true).text = $"+{collectedCoins}";
			coinWonAnimator.Play("CoinCollect", 0, 0);
			// The total is reset only after it is shown, so the next batch starts from zero.
			collectedCoins = 0;
		}

		private void SpawnParticles()
		{
			Instantiate(fx, fx.transform.parent).gameObject.SetActive(true);
		}
	}
}
