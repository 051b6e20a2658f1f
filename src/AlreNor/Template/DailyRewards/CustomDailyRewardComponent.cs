/*
 * Renders one day of the daily reward calendar and styles it by the reward's state. After the base
 * Init, it labels the day and loads the name and icon asynctronously. For unavailable days it uses
 * a placeholder image and hides the name. Claimable days get a highlighted claim button that calls
 * DailyRewardController.Claim and, on success, greys the button and marks the product claimed.
 * Claimed days are grey, unavailable days hide the button, and missed days tint the whole row and
 * hide the button.
 */
using System;
using AlreNor.Services.MetaGame.DailyRewards;
using AlreNor.Services.MetaGame.DailyRewards.Model;
using AlreNor.Services.MetaGame.DailyRewards.Unity;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.DevTools;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Template.DailyRewards
{
    public class CustomDailyRewardComponent : DailyRewardComponent
    {
        public Text Day;
        public Text Name;
        public Image RewardIcon;
        public Button ClaimButton;
        
        public GameObject DailyRewardRow;
        
        public CustomDailyRewardComponent(DailyRewardProduct dailyRewardProduct, int index) : base(dailyRewardProduct, index)
        {
        }

        public override void Init(DailyRewardProduct dailyRewardProduct, int index) {
            base.Init(dailyRewardProduct, index);

            // The index is shown as given, with no offset: index 3 gives "Day 3".
            Day.text = "Day " + index;

            if (dailyRewardProduct.State == DailyRewardProduct.STATE.UNAVAILABLE)
            {
                Name.gameObject.SetActive(false);
            }
            else {
                dailyRewardProduct.Product.GetName().Then(delegate (string productName)
                {
                    Name.text = productName;
                });
            }
            // The product icon is requested for every state. For unavailable days that result is
            // set aside and a placeholder fetched through Media is used instead.
            dailyRewardProduct.Product.GetIcon().Then(delegate (Sprite sprite)
            {
                if (dailyRewardProduct.State == DailyRewardProduct.STATE.UNAVAILABLE)
                {
                    Media.GetSprite("https://images.example/unavailable.png").Then(delegate (Sprite spriteUnavailable)
                    {
                        RewardIcon.sprite = spriteUnavailable;
                    });
                }
                else 
                {
                    RewardIcon.sprite = sprite;
                }
            });


            // Customise color depending on state
            if (dailyRewardProduct.State == DailyRewardProduct.STATE.CLAIMABLE)
            {
                // Claim clicks are wired only for claimable days. The parsed color is scoped to
                // this block, so the missed branch can reuse the name.
                ColorUtility.TryParseHtmlString("#20bf6b", out Color customButtonColor);
                ClaimButton.GetComponent<Image>().color = customButtonColor;

                // Bind button event in this case since the button is in this Component
                ClaimButton.onClick.AddListener(delegate
                {
                    // On success the button is greyed and the local product is set to CLAIMED, so
                    // the row looks claimed without being rebuilt. Failures are only logged and
                    // leave the button as it was.
                    DailyRewardController.Claim(dailyRewardProduct)
                        .Then((delegate (ShopProduct a)
                        {
                            ClaimButton.GetComponent<Image>().color = Color.grey;
                            dailyRewardProduct.SetState(DailyRewardProduct.STATE.CLAIMED);
                        }))
                        .Catch((delegate (Exception error) { Debug.LogError(error); }));
                });
            }

            // Each state check is a separate if, and State holds one value, so at most one styling
            // branch runs. The MISSED branch colours DailyRewardRow rather than the button.
            if (dailyRewardProduct.State == DailyRewardProduct.STATE.CLAIMED)
            {
                ClaimButton.GetComponent<Image>().color = Color.gray;
            }
            
            if (dailyRewardProduct.State == DailyRewardProduct.STATE.UNAVAILABLE)
            {
                ClaimButton.gameObject.SetActive(false);
            }
            
            if (dailyRewardProduct.State == DailyRewardProduct.STATE.MISSED)
            {
                ColorUtility.TryParseHtmlString("#b33939", out Color customButtonColor);
                DailyRewardRow.GetComponent<Image>().color = customButtonColor;
                ClaimButton.gameObject.SetActive(false);
            }
        }
    }
}
