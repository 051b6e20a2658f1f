/*
 * A generic shop cell that shows one skin in one display mode and handles clicks on it. Start
 * refreshes the UI. For an unowned rewarded skin it also subscribes to rewarded-ad notifications
 * and toggles a loading state. UpdateUI chooses the mode from the ShopManager's shared selection,
 * then ownership, then the skin type, and loads the skin sprite into every player image. Select
 * sends the click to OnSelectedClicked or OnLockedClicked, or asks the skin to select itself and
 * reports the result through OnSelected with haptic feedback. Subclasses supply the four abstract
 * handlers.
 */
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.GameTools.FeedbackHaptic;
using AlreNor.Services.UI.UltimateConsole;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.GameTools.OfflineShop
{
    public abstract class PlayerCell<TCell, TSkin> : MonoBehaviour
    where TCell : PlayerCell<TCell, TSkin>
    where TSkin : Skin<TCell, TSkin>, new()
    {
        /// <summary>
        /// UpdateUI casts the skin type straight to Mode, so the numbers of the locked entries must
        /// match the skin type values. Unlocked and Selected come from ownership and the shop
        /// selection instead.
        /// </summary>
        public enum Mode
        {
            LockedBasic = 0,
            LockedRewarded = 1,
            LockedSocial = 2,
            LockedPremium = 3,
            LockedCustom1= 4,
            LockedCustom2 = 5,
            LockedCustom3 = 6,
            LockedCustom4 = 7,
            LockedCustom5 = 8,
            LockedCustom6 = 9,
            LockedCustom7 = 10,
            LockedCustom8 = 11,
            LockedCustom9 = 12,
            Unlocked = 13,
            Selected = 14

        }

        [Header("Refs")]
        public Dictionary<Mode, ObjAndTextRefs> StatusesAccordingToMode;
        [Header("General")]
        public List<Image> playerImg;
        public Skin<TCell, TSkin> skin;

        /// <summary>
        /// Becomes true only after the skin's image promise resolves; until then each UpdateUI call
        /// requests the image again.
        /// </summary>
        private bool imageSet = false;
        public class ObjAndTextRefs
        {
            public GameObject go;
            public Text text;
            public string str; // the format string to replace on the text
        }
        public abstract void OnSelectedClicked();

        public abstract void OnSelected(Skin<TCell, TSkin> s, string error);

        public abstract void OnLockedClicked(Skin<TCell,TSkin> s);

        /// <summary>
        /// Called with true while no rewarded ad is ready (ad started or not loaded) and with false
        /// once one has loaded.
        /// </summary>
        public abstract void UpdateRewardedLoadingUI(bool loading);

        public void Start()
        {
            imageSet = false;
            UpdateUI();
            // Only an unowned rewarded skin tracks ad state. Both subscriptions end when this
            // GameObject is destroyed.
            if(skin.GetType() == SkinType.Rewarded && !skin.product.IsOwned)
            {
                EventListenerCenter.Default.SubscribeUntilDestroy
                (AdsCenter.Notif_Rewarded_Loaded, this.gameObject, new Action<bool>((a) =>
                {
                    this.UpdateRewardedLoadingUI(false);
                }), null
                );

                EventListenerCenter.Default.SubscribeUntilDestroy
                (AdsCenter.Notif_Rewarded_Started, this.gameObject, new Action<bool>((a) =>
                {
                    this.UpdateRewardedLoadingUI(true);
                }), null
                );

                // Sets the initial loading state from current readiness instead of waiting for the
                // first notification.
                this.UpdateRewardedLoadingUI(!AdsCenter.Instance.IsRewardedReady);
            }
        }

        public virtual void UpdateUI()
        {
            // Priority order: the shop's current selection beats ownership, which beats the locked
            // type. An unowned skin of type None leaves the mode unchanged.
            if (ShopManager<TCell, TSkin>.Instance.selected != null &&ShopManager<TCell, TSkin>.Instance.selected.product.ProductId == skin.product.ProductId)
            {
                SetMode(Mode.Selected);
            }
            else if(skin.product.IsOwned)
            {
                SetMode(Mode.Unlocked);
            }
            else if (skin.GetType() != SkinType.None)
            {
                SetMode((Mode)skin.GetType());
            }
            if (!imageSet)
            {
                if (skin.img == null && skin.GetScriptable() != null)
                {
                    foreach (var image in playerImg)
                    {
                        image.sprite = skin.img;
                    }
                }

                // The sprite arrives asynchronously. If the promise is rejected, the callback
                // never runs, imageSet stays false, and the next UpdateUI asks again.
                skin.GetImage().Then(s => {
                    foreach(var image in playerImg)
                    {
                        image.sprite = s;
                    }
                    imageSet = true;
                });
            }

        }



        public void Select()
        {
            // Clicking the already selected skin, or an unowned one, goes to the subclass handler
            // and skips the selection request.
            if (ShopManager<TCell, TSkin>.Instance.selected != null && ShopManager<TCell, TSkin>.Instance.selected.product.ProductId == skin.product.ProductId)
            {
                OnSelectedClicked();
                return;
            }
            else if (!skin.product.IsOwned)
            {
                OnLockedClicked(skin);
                return;
            }

            // The resolved flag chooses Success or Confirm haptics. On rejection the error is
            // logged and OnSelected receives a null skin with the error message.
            skin.Select().Then(b =>
            {
                FeedbackHapticHandler.Trigger(b ? FeedbackHapticType.Success : FeedbackHapticType.Confirm);
                OnSelected(skin, null);
            }).Catch(err =>
            {
                ShellLog.LogError(ShellLog.LogSource.Shop, err);
                FeedbackHapticHandler.Trigger(FeedbackHapticType.Failure);
                OnSelected(null, err.Message);
            });

        }

        private void SetMode(Mode m)
        {
            // Activates the object only for the current mode and rewrites every mode's text: {0}
            // becomes the threshold, {1} the remaining threshold and {2} the user's threshold
            // value.
            Action<Mode> HideOrShow = (k) =>
            {

                ObjAndTextRefs refs = StatusesAccordingToMode[k];
                bool isCurrentMode = (m == k);
                if (refs.go)
                {
                    refs.go.SetActive(isCurrentMode);
                }
                if (refs.text)
                {
                    refs.text.text = refs.str.Replace("{0}", skin.GetThreshold().ToString()).Replace("{1}",skin.GetRemainingThreshold().ToString()).Replace("{2}",skin.GetThresholdUserValue().ToString());
                }
            };
            // Other modes are hidden first and the current mode is shown last. If several modes
            // share one GameObject, it therefore ends up active.
            foreach (Mode key in StatusesAccordingToMode.Keys)
            {
                if (key != m)
                {
                    HideOrShow(key);
                }
            }
            HideOrShow(m);
        }
    }

}
