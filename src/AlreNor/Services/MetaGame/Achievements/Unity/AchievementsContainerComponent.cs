/*
 * Rebuilds a list of achievement views: it clears the container's children, asks the subclass for
 * a catalogue, then instantiates the prefab once per achievement and hands each one its
 * Achievement through the prefab's AchievementComponent.
 */
using System;
using UnityEngine;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Tools.Extensions;
using RSG;

namespace AlreNor.Services.MetaGame.Achievements.Unity
{
	public abstract class AchievementsContainerComponent : MonoBehaviour
	{

		public GameObject AchievementsContainer;
		public GameObject AchievementPrefab;

		public void Init()
		{
			if (AchievementPrefab == null)
			{
				throw new Exception("Achievements Prefab was not defined");
			}

			// Children are removed before the catalogue arrives, so the container is empty until
			// the promise resolves.
			foreach (GameObject child in AchievementsContainer.GetChildren())
			{
				Destroy(child);
			}
			
			GetAchievements().Then((catalogue) =>
			{
				foreach (Achievement achievement in catalogue.Achievements.Values)
				{
					InitProduct(achievement);
				}
			});
		}

		protected abstract IPromise<AchievementsCatalogue> GetAchievements();

		protected virtual void InitProduct(Achievement achievement)
		{
			GameObject achievementGameObject = Instantiate(AchievementPrefab, AchievementsContainer.transform);
			AchievementComponent achievementComponent = achievementGameObject.GetComponent<AchievementComponent>();
			if (achievementComponent == null)
			{
				// Thrown after Instantiate, so the new object remains under the container.
				throw new Exception("The Achievement Prefab does not have a AchievementComponent script attached");
			}

			achievementComponent.Init(achievement);
		}
	}
}
