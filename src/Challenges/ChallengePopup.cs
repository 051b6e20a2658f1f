/*
 * Popup showing the current challenge's title, description, reward, goal and progress, filled from
 * ChallengeManager.CurrentChallenge. It starts hidden and is shown by Display. Every frame while
 * it is active, it refreshes the texts, passes isCompleted to the animator, and eases the progress
 * bar toward currentProgress over goal. Each text and image field is optional and skipped when
 * unassigned, and nothing is filled while no challenge is active.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Challenges
{
    public class ChallengePopup : MonoBehaviour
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

        /// <summary>
        /// Roughly the time in seconds SmoothDamp takes to reach the target fill.
        /// </summary>
        [SerializeField]
        private float progressBarSmoothTime;

        [SerializeField]
        private Animator animator;

        /// <summary>
        /// SmoothDamp's velocity; it must persist between frames for the easing to stay smooth.
        /// </summary>
        private float progressBarVelocity = 0f;

        /// <summary>
        /// Mirrored every frame into the animator's bool parameter named "isCompleted".
        /// </summary>
        public bool isCompleted;

        private void Awake()
        {
            FillContent(ChallengeManager.CurrentChallenge);
            // Deactivated after filling, so Update does not run until Display activates the
            // object.
            gameObject.SetActive(false);
            if (progressBar != null)
            {
                progressBar.fillAmount = 0;
            }
        }

        private void Update()
        {
            if (animator != null)
            {
                animator.SetBool(nameof(isCompleted), isCompleted);
            }
            FillContent(ChallengeManager.CurrentChallenge);
            UpdateCompletion();
        }

        private void UpdateCompletion()
        {
            var challenge = ChallengeManager.CurrentChallenge;
            if (challenge != null && progressBar != null)
            {
                // This lookup is separate from the serialized animator and also searches this
                // GameObject itself.
                var animator = GetComponentInChildren<Animator>();
                // The bar holds still while layer 0 is in the "Idle" state.
                if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    return;
                }
                if (challenge.IsCompleted())
                {
                    progressBar.fillAmount = 1;
                }
                else
                {
                    // Unscaled time keeps the bar moving when Time.timeScale is 0. For example,
                    // progress 3 of goal 6 eases toward 0.5.
                    progressBar.fillAmount = Mathf.SmoothDamp(progressBar.fillAmount, (float)challenge.currentProgress / (float)challenge.goal, ref progressBarVelocity, progressBarSmoothTime, float.MaxValue, Time.unscaledDeltaTime);
                }
            }
        }

        public void Display()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Protected so InGameChallengePopup can fill it from an event's challenge.
        /// </summary>
        protected void FillContent(Challenge challenge)
        {
            if (challenge != null)
            {
                if (title != null)
                {
                    title.text = challenge.title;
                }
                if (description != null)
                {
                    description.text = challenge.FullDescription();
                }
                if (reward != null)
                {
                    reward.text = MoneyFormatter.FormatWithoutCurrencySign(challenge.reward);
                }
                if (goal != null)
                {
                    goal.text = string.Format("{0}", challenge.goal);
                }
                if (currentProgress != null)
                {
                    currentProgress.text = string.Format("{0}", challenge.currentProgress);
                }
            }
        }
    }

}
