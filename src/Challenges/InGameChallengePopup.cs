/*
 * Popup variant that starts hidden and, on each "on_challenge_completed" event, activates and
 * fills itself from the challenge the event carries.
 */
using AlreNor.Services.DevTools.EventListener;

namespace Challenges
{
    public class InGameChallengePopup : ChallengePopup
    {
        private void Awake()
        {
            EventListenerCenter.Default.SubscribeUntilDestroy<Challenge>("on_challenge_completed", gameObject, OnChallengeCompleted);
            gameObject.SetActive(false);
        }

        private void OnChallengeCompleted(Challenge challenge)
        {
            gameObject.SetActive(true);
            // The inherited Update fills only from a non-null CurrentChallenge, which completion
            // has already cleared, so these values stay.
            FillContent(challenge);
        }
    }
}
