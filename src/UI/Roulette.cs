/*
 * Runs the special-mode roulette. Spin fills each frame's icon and plays the start animation: the
 * win frame always gets the current special mode, and the other frames are drawn from the
 * remaining modes. The spin ends by playing the end animation, either on a mouse-button release or
 * after idleDuration seconds. GoToGameScene hands off to MetaGameProgression, which loads scene 1.
 */
using LevelDesign;
using AlreNor.Tools.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class Roulette : MonoBehaviour
    {
        [SerializeField] private float idleDuration = 5;
        [SerializeField] private List<ModeIcon> icons;
        [SerializeField] private GameObject hideableBanner;

        private Animator animator;
        private bool stopping;
        private bool spinning;
        private MetaGameProgression metaGameProgression;

        [System.Serializable]
        class ModeIcon
        {
            public LevelDesign.SpecialModes.Mode mode;
            public Sprite icon;
        }

        // Unity methods

        private void Awake()
        {
            metaGameProgression = FindObjectOfType<MetaGameProgression>();
            animator = GetComponentInChildren<Animator>();
            if (LevelBuilder.IsSpecialLevel)
            {
                // The banner is hidden when the current level is special.
                hideableBanner.SetActive(false);
            }
        }

        void Update()
        {
            // Only Spin sets spinning, so button releases before the first spin are ignored.
            if (Input.GetMouseButtonUp(0) && spinning)
            {
                Stop();
            }
        }

        public void Spin()
        {
            RandomizeIcons();
            spinning = true;
            animator.Play("Start");
            StartCoroutine(DelayedStop());
        }

        void RandomizeIcons()
        {
            // The current special mode is taken out of the serialized list itself, so the shuffled
            // frames can only show other modes.
            var alwaysSpecial = icons.Find(mi => mi.mode == LevelBuilder.CurrentSpecialLevel);
            icons.Remove(alwaysSpecial);
            var shuffler = new Shuffler<ModeIcon>(icons);
            var root = transform.Find("cadres");

            for (var i = 0; i < root.childCount; i++)
            {
                var child = root.GetChild(i);
                var icon = child.Find("Icon").GetComponent<Image>();
                // Only the child named "cadre3BgWin" shows the special icon. Every other frame
                // takes the shuffler's next icon.
                icon.sprite = child.name == "cadre3BgWin"
                    ? alwaysSpecial.icon
                    : shuffler.GetNext().icon;
            }
        }

        IEnumerator DelayedStop()
        {
            yield return new WaitForSeconds(idleDuration);
            // Any Stop call sets stopping. An earlier release therefore keeps this timer from
            // playing "End" a second time.
            if (!stopping)
            {
                stopping = true;
                Stop();
            }
        }

        public void Stop()
        {
            stopping = true;
            animator.Play("End");
        }

        public void GoToGameScene()
        {
            metaGameProgression.GoToGameScene();
        }
    }
}
