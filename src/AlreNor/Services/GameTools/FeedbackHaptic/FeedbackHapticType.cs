/*
 * Kinds of haptic feedback, from selection and impact strengths to outcome notices, plus None and
 * Confirm.
 */
namespace AlreNor.Services.GameTools.FeedbackHaptic
{
    public enum FeedbackHapticType
    {
        SelectionChange = 0,
        ImpactLight = 1,
        ImpactMedium = 2,
        ImpactHeavy = 3,
        Success = 4,
        Warning = 5,
        Failure = 6,
        None = 7,
        Confirm = 8,
    }
}
