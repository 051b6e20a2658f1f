/*
 * Coin pickup: when a non-bot Snowboarder enters its trigger, it fires coin_collect, plays the
 * scene's MoneyCollectionFx and destroys itself.
 */
using AlreNor.Services.DevTools.EventListener;
using Gameplay;
using Gameplay.Player;
using UnityEngine;

namespace LevelDesign
{
	public class Coin : MonoBehaviour 
	{
		private void OnTriggerEnter(Collider other)
		{
			var snowboarder = other.GetComponent<Snowboarder>();
			if (snowboarder == null || snowboarder.IsBot)
				return;

			EventListenerCenter.Default.Trigger("coin_collect", true);
			FindObjectOfType<MoneyCollectionFx>().OnCoinCollected();
			Destroy(gameObject);
		}
	}
}
