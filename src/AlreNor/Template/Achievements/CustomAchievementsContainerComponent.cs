/*
 * Builds the achievement list on top of the base container. Start calls the inherited Init. The
 * overrides supply the catalogue from AchievementsController.GetAll and build one entry per
 * achievement, handing each entry the shared Popup.
 */
using System;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Achievements.Unity;
using AlreNor.Tools.Extensions;
using RSG;
using UnityEngine;

namespace AlreNor.Template.Achievements
{
    public class CustomAchievementsContainerComponent : AchievementsContainerComponent
    {
        public CustomAchievementPopupComponent Popup;


        private void Start()
        {
            Init();
        }

        protected override IPromise<AchievementsCatalogue> GetAchievements()
        {
            return AchievementsController.GetAll();
        }

        protected override void InitProduct(Achievement achievement)
        {
            // Each entry is created as a child of AchievementsContainer. It must carry
            // CustomAchievementComponent, not just the base component, or an exception is thrown.
            GameObject newAchievementGameObject = Instantiate(AchievementPrefab, AchievementsContainer.transform);
            CustomAchievementComponent achievementComponent = newAchievementGameObject.GetComponent<CustomAchievementComponent>();
            if (achievementComponent == null)
                throw new Exception("The Achievement Prefab does not have a AchievementComponent script attached");

            achievementComponent.Init(achievement, Popup);
        }
    }
}
