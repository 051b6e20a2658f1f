/*
 * Shares the picture shown in a child RawImage when the attached Button is clicked. The caption is
 * a random message followed by a hashtag. Analytics get one event for the click and another from
 * the share callback. The texture is copied into a readable Texture2D on the first click and
 * cached for later clicks.
 */
using System.Collections.Generic;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Tools.Extensions;
using NatShareU;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PhotoSharing : MonoBehaviour
    {
        [SerializeField] private List<string> shareMessages = new List<string>()
        {
            "Wiped out !", "Sick !", "Rad !", "What a Yard Sale !"
        };


        private const string HashTag = "#StickmanSnowRide";
        private Texture2D texture2D;

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(OnClicked);
        }

        private void OnClicked()
        {
            // For example, "Rad ! #StickmanSnowRide".
            string message = string.Format("{0} {1}", shareMessages.RandomElement(), HashTag);

            // The copy is made only on the first click, so later clicks reuse it even if the
            // RawImage's texture has changed since.
            if (texture2D == null)
            {
                Texture texture = GetComponentInChildren<RawImage>().texture;
                texture2D = ToTexture2D(texture);
            }

            NatShare.Implementation.ShareImage(texture2D.EncodeToPNG(), message, Callback);
            AnalyticsCenter.SendEvent("Photo sharing clicked",
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL |
                AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
        }

        private void Callback()
        {
            AnalyticsCenter.SendEvent("Photo shared ",
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL |
                AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
        }

        /// <summary>
        /// Reads the texture back by making it the active render target and calling ReadPixels. The
        /// cast requires the texture to be a RenderTexture. The previous active target is restored
        /// afterwards so other rendering keeps its target.
        /// </summary>
        static Texture2D ToTexture2D(Texture tex)
        {
            Texture2D copy = new Texture2D(tex.width, tex.height);
            RenderTexture prev = RenderTexture.active;

            RenderTexture.active = (RenderTexture)tex;
            copy.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
            copy.Apply(updateMipmaps: false);
            RenderTexture.active = prev;

            return copy;
        }
    }
}
