/*
 * Shows a consent popup and turns the button the player picks into a promise result plus a consent
 * update on AdsCenter.Instance. AdsCenter instantiates it, which runs Awake and wires the buttons,
 * then calls GetCallBack to get the promise it waits on. Accept resolves true, Reject resolves
 * false and Close rejects; each also sends ACCEPTED, DENIED or UNKNOWN and closes the popup.
 */
using AlreNor.Services.ExternalServices.Analytics;
using RSG;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.ExternalServices.Ads
{
    public class GDPRPopup : MonoBehaviour
    {
        #region Buttons 
        [Header("Buttons")]
        public Button AcceptButton;
        public Button RejectButton;
        public Button CloseButton;
        public Button PrivacyButton;
        #endregion
        #region Animator
        [Header("Animator")]
        public Animator Animator;
        public string AnimatorCloseTrigger = "Close";
        #endregion
        #region URL
        [Header("URL")]
        public string PrivacyURL = "https://studio.example/#/privacy";
        #endregion

        #region Member
        private IAdsProvider _provider;
        private Promise<bool> _closePromise;
        #endregion

        #region Unity Methods
        private void Awake()
        {
            if(string.IsNullOrEmpty(PrivacyURL))
            {
                PrivacyURL = "https://studio.example/#/privacy";
            }
            else if(!PrivacyURL.StartsWith("http://") && !PrivacyURL.StartsWith("https://"))
            {
                PrivacyURL = "http://" + PrivacyURL;
            }

            SetupButtons();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the pending promise if there is one, so repeated calls share it; when none
        /// exists or it has settled, a new one is made. The button handlers read this field, so it
        /// must be called before any click.
        /// </summary>
        internal IPromise<bool> GetCallBack()
        {
            if(_closePromise == null || _closePromise.CurState != PromiseState.Pending)
            {
                _closePromise = new Promise<bool>();
            }

            return _closePromise;
        }

        private void SetupButtons()
        {
            if (AcceptButton != null)
            {
                // Clearing first leaves this handler as the only listener, even if the prefab
                // added others.
                AcceptButton.onClick.RemoveAllListeners();
                AcceptButton.onClick.AddListener(() =>
                {
                    // The Pending check lets only the first choice count; clicks during the close
                    // animation do nothing.
                    if(_closePromise.CurState == PromiseState.Pending)
                    {
                        _closePromise.Resolve(true);
                        AdsCenter.Instance.SetGDPRConsent(GDPREvents.CONSENT_TYPE.ACCEPTED);
                        Close();
                    }
                });
            }

            if (RejectButton != null)
            {
                RejectButton.onClick.RemoveAllListeners();
                RejectButton.onClick.AddListener(() =>
                {
                    if (_closePromise.CurState == PromiseState.Pending)
                    {
                        _closePromise.Resolve(false);
                        AdsCenter.Instance.SetGDPRConsent(GDPREvents.CONSENT_TYPE.DENIED);
                        Close();
                    }
                });
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveAllListeners();
                CloseButton.onClick.AddListener(() =>
                {
                    if (_closePromise.CurState == PromiseState.Pending)
                    {
                        // Closing without a choice rejects, so the caller gets an error rather
                        // than false.
                        _closePromise.Reject(new Exception("No status defined."));
                        AdsCenter.Instance.SetGDPRConsent(GDPREvents.CONSENT_TYPE.UNKNOWN);
                        Close();
                    }
                });
            }

            if(PrivacyButton != null)
            {
                PrivacyButton.onClick.RemoveAllListeners();
                PrivacyButton.onClick.AddListener(() =>
                {
                    if (_closePromise.CurState == PromiseState.Pending)
                    {
                        Application.OpenURL(PrivacyURL);
                    }
                });
            }
        }

        private void Close()
        {
            // Without an Animator the popup is destroyed at once; otherwise the close trigger
            // fires and destruction waits one second.
            if (Animator == null) { Destroy(gameObject); return; }
            Animator.SetTrigger(AnimatorCloseTrigger);
            Destroy(gameObject, 1f);
        }
        #endregion

    }
}
