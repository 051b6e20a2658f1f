/*
 * Shows how far the player has travelled along the level's z axis as a horizontal fill bar, and
 * publishes that fraction through a static property that other code can read.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.Player;
using LevelDesign;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InGame
{
    public class RaceProgressIndicator : MonoBehaviour
    {
        private float start;
        private float end;

        public static float CurrentProgress { get; private set; }

        private Image fillImage;

        // Use this for initialization
        void Start()
        {
            // Uses the first child Image whose fill method is horizontal as the bar.
            fillImage = new List<Image>(GetComponentsInChildren<Image>()).Find(i => i.fillMethod == Image.FillMethod.Horizontal);
            SetupDistance();
        }

        // Update is called once per frame
        void Update()
        {
            // Normalises against the z span of all patterns and clamps to 0..1; for example, start
            // 10, end 110 and a player at z 60 give 0.5.
            CurrentProgress = Mathf.Clamp01((Snowboarder.Player().transform.position.z - start) / (end - start));
            fillImage.fillAmount = CurrentProgress;
        }

        private void SetupDistance()
        {
            // The span covers every Pattern in the scene; LINQ Max and Min throw if the scene has
            // none.
            var patterns = new List<Pattern>(FindObjectsOfType<Pattern>());
            end = patterns.Max(p => p.GetEndPoint().z);
            start = patterns.Min(p => p.GetStartPoint().z);
        }
    }
}
