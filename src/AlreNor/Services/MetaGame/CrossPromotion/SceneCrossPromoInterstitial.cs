/*
 * Runs a cross-promotion interstitial scene by swapping the main camera for its own camera. The
 * close button appears only after a set delay. AdClosed resolves once the scene has unloaded.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.GamingCloud;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.NET;
using AlreNor.Tools.Unity;
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class SceneCrossPromoInterstitial : ASceneController
    {
        [SerializeField]
        Camera InterstitialCamera;
        
        [SerializeField]
        GameObject CloseButton;
        
        [SerializeField]
        private float timeAbleToCloseInter;

        [SerializeField]
        private RectTransform adTransform;

        private Camera sceneCamera;

        /// <summary>
        /// Created in InitScene, so AdClosed is null until the scene has been initialized.
        /// </summary>
        private Promise _adClosed;

        public IPromise AdClosed
        {
            get { return _adClosed; }
        }

        void Start()
        {
            adTransform.Rescale(Screen.width, Screen.height, RESCALE_MODE.FIT);
        }

        public override void InitScene()
        {
            _adClosed = new Promise();
            
            // Kept so OnCloseAd can reactivate the same camera. InitScene must run before
            // OnCloseAd.
            sceneCamera = Camera.main;

            sceneCamera.gameObject.SetActive(false);
            
            InterstitialCamera.gameObject.SetActive(true);
            
            CloseButton.SetActive(false);

            // The close button appears only after timeAbleToCloseInter seconds.
            Sequence.Create().AddRealTimeDelay(timeAbleToCloseInter).AddAction(() =>
            {
                CloseButton.SetActive(true);
            }).Run();
        }

        public void OnCloseAd()
        {
            InterstitialCamera.gameObject.SetActive(false);
            
            sceneCamera.gameObject.SetActive(true);

            // Callers awaiting AdClosed continue only after the unload has finished.
            SceneManager.UnloadSceneAsync("CrossPromoInterstitial").completed += (c) =>
            {
                _adClosed.Resolve();
            };
        }
    }
}
