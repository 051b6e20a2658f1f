/*
 * Drives the screen shown between levels. On enable it resets the time scale and tells the
 * Animator where the current level falls in the special-level cycle. UI events can then spin the
 * Roulette or load the game scene.
 */
using LevelDesign;
using UnityEngine;
using UnityEngine.SceneManagement;
using AlreNor.Services.ExternalServices.Analytics;

namespace UI
{
    [RequireComponent(typeof(Animator))]
    public class MetaGameProgression: MonoBehaviour
    {
        private int index;
        private Animator animator;

        // Unity methods

        void OnEnable()
        {
            Time.timeScale = 1;

            animator = GetComponent<Animator>();
            // This is the position within the cycle. For example, level index 7 with an interval
            // of 5 gives 2.
            index = LevelBuilder.CurrentLevelIndex % LevelBuilder.SpecialLevelInterval;
            animator.SetInteger("index", index);
        }

        // Unity event methods

        public void SpinRoulette()
        {
            var roulette = FindObjectOfType<Roulette>();
            if (roulette != null)
            {
                roulette.Spin();
            }
        }

        public void GoToGameScene()
        {
            GameEvents.OpenMenu("adstime");
            SceneManager.LoadScene(1);
        }
    }
}
