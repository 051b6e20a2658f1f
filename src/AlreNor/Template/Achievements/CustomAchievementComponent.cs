/*
 * Shows one achievement entry in a list. Init, called by the container after it creates the
 * prefab, fills the name, progress bar and reward icon from the achievement's next threshold and
 * keeps the popup reference. Start makes the entry clickable, adding a Button when none exists,
 * and a click opens that popup for the next threshold. The click handler uses the popup stored by
 * Init, so a click before Init throws.
 */
using System;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Achievements.Unity;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.UI.Unity;
using RSG;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace AlreNor.Template.Achievements
{
    public class CustomAchievementComponent : AchievementComponent
    {
        public Text Name;
        public GameObject ProgressBar;
        public Image RewardIcon;

        private CustomAchievementPopupComponent _achievementPopupComponent;

        public CustomAchievementComponent(Achievement achievement) : base(achievement)
        {
        }

        public void Start()
        {
            Button button = gameObject.GetComponent<Button>();
            if (button == null)
            {
                button = gameObject.AddComponent<Button>();
            }

            // The next threshold is looked up again at click time, so the popup reflects progress
            // made after Init. A rejected popup promise, such as a cancel, is only logged.
            button.onClick.AddListener(
                delegate
                {
                    if (_achievementPopupComponent == null)
                        throw new Exception("The AchievementPopupComponent was not found on the popup game object");

                    _achievementPopupComponent.Show(Achievement.GetNextThreshold())
                    .Then(delegate { Debug.Log("Calimed reward"); })
                    .Catch(Debug.Log);
                });
        }

        public void Init(Achievement achievement, CustomAchievementPopupComponent achievementPopupComponent)
        {
            base.Init(achievement);
            _achievementPopupComponent = achievementPopupComponent;
            
            AchievementThreshold threshold = Achievement.GetNextThreshold();
            
            Name.text = Achievement.Name;
            // The threshold is passed as the IProgressor, so the ProgressBar object must carry a
            // ProgressBarComponent.
            ProgressBar.GetComponent<ProgressBarComponent>().Init(threshold);

            // The icon arrives asynchronously; until the shop product and its icon resolve,
            // RewardIcon keeps the sprite it already had.
            threshold.Prize.GetShopProduct()
                .Then((ShopProduct shopProduct) => shopProduct.GetIcon())
                .Then((Sprite sprite) => { RewardIcon.sprite = sprite; });
        }
    }
}
