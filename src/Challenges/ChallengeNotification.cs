/*
 * Notification badge shown while a challenge completion is pending and not yet displayed;
 * disabling it clears the pending flag.
 */
using UI.Upgrade;

namespace Challenges
{
    public class ChallengeNotification : UpgradeNotification
    {
        private void OnDisable()
        {
            ChallengeManager.hasChallengeCompletionNotification = false;
        }

        protected override bool ShouldDisplay()
        {
            return !IsShown && ChallengeManager.hasChallengeCompletionNotification;
        }
    }
}
