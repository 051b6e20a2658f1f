/*
 * Shows the current challenge once, in Start: texts, a reward without a currency sign, and a bar
 * set to progress over goal. It reads CurrentChallenge and every serialized field without null
 * checks, so all must be set before Start. Clicking only toggles the isShown flag.
 */
using AlreNor.Services.DevTools.Language;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Challenges
{
    public class ChallengeProgressDisplay : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private Text title;

        [SerializeField]
        private Text description;

        [SerializeField]
        private Text reward;

        [SerializeField]
        private Text currentProgress;

        [SerializeField]
        private Image progressBar;

        [SerializeField]
        private Text goal;

        [SerializeField]
        private bool canHide;

        private bool isShown = false;

        private void Start()
        {
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            Challenge challenge = ChallengeManager.CurrentChallenge;
            title.text = challenge.title;
            description.text = challenge.FullDescription();
            reward.text = UI.MoneyFormatter.FormatWithoutCurrencySign(challenge.reward);
            goal.text = string.Format("{0}", challenge.goal);
            currentProgress.text = string.Format("{0}", challenge.currentProgress);
            // Float division, so progress 3 of goal 4 fills 0.75.
            progressBar.fillAmount = (float)challenge.currentProgress / (float)challenge.goal;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            isShown = !isShown;
        }
    }
}
