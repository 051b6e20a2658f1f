/*
 * Runs the main menu. Awake notes the time, hides the in-game canvas and logs the menu as opened,
 * and Start plays the start audio and shows the splash. StartGame, accepted only half a second or
 * more after Awake, fires gamestart, swaps this menu for the in-game canvas and listens for
 * victory. On victory, GameOver hides the InGameGui. Disabling the menu logs the game screen as
 * opened.
 */
using AlreNor.Services.DevTools.EventListener;
using UI.InGame;
using UnityEngine;
using UnityEngine.UI;

namespace UI.StartMenu {
    public class StartMenu : MonoBehaviour {
        [SerializeField] private GameObject inGameCanvas;

        private float menuAwakeTime;
        private float mDeltaTime;
        
        private void Awake() {
            menuAwakeTime = Time.time;
            inGameCanvas.gameObject.SetActive(false);
            AlreNor.Services.ExternalServices.Analytics.GameEvents.OpenMenu("mainmenu");
        }

        void Start() {
            AudioController.instance.PlayAudio("start", true, false);
            SDKController.instance.ShowSplash();
        }
        
        private void OnDisable() {
            AlreNor.Services.ExternalServices.Analytics.GameEvents.OpenMenu("game");
        }

        public void StartGame() {
            if (CanStart()) {
                AudioController.instance.PlayAudio("bgm", true, false);
                EventListenerCenter.Default.Trigger("gamestart", true);
                gameObject.SetActive(false);
                inGameCanvas.SetActive(true);
                // The subscription lasts as long as this object exists, even though the object has
                // just been deactivated; GameOver's include-inactive search still finds the
                // InGameGui.
                EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", gameObject, (GameOver));
            }
        }
        
        
        private bool CanStart() {
            // For example, after an Awake at 1.0 s, a tap at 1.3 s is refused and a tap at 1.5 s
            // is accepted.
            return menuAwakeTime >= 0 && Time.time - menuAwakeTime >= 0.5f;
        }

        /// <summary>
        /// Hide and Show toggle only the direct children, so this object itself stays active.
        /// </summary>
        public void Hide() {
            foreach (Transform child in transform) {
                child.gameObject.SetActive(false);
            }
        }
        
        public void Show() {
            foreach (Transform child in transform) {
                child.gameObject.SetActive(true);
            }
        }

        private void GameOver(bool obj) {
            inGameCanvas.GetComponentInChildren<InGameGui>(true).gameObject.SetActive(false);
        }

        void Update() {
        }
    }
}
