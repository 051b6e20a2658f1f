using UnityEngine;

namespace AlreNor.Services.GameTools.FeedbackHaptic
{
    public static class FeedbackHapticHandler
    {
        /// <summary>
        /// The device has a single vibration, so every type but None gives it.
        /// </summary>
        public static void Trigger(FeedbackHapticType type)
        {
            if (type == FeedbackHapticType.None)
            {
                return;
            }
            Handheld.Vibrate();
        }
    }
}
