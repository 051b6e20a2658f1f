/*
 * Parameterless public methods that each forward one FeedbackHapticType to
 * FeedbackHapticHandler.Trigger. Because they take no arguments, they can be wired to UnityEvents
 * such as button clicks in the inspector.
 */
using AlreNor.Services.GameTools.FeedbackHaptic;
using UnityEngine;

public class FeedbackBehaviour : MonoBehaviour
{
    public void FeedbackLight()
    {
        FeedbackHapticHandler.Trigger(FeedbackHapticType.ImpactLight);
    }

    public void FeedbackMedium()
    {
        FeedbackHapticHandler.Trigger(FeedbackHapticType.ImpactMedium);
    }
    
    /// <summary>
    /// Maps to ImpactHeavy, not a type named Hard.
    /// </summary>
    public void FeedbackHard()
    {
        FeedbackHapticHandler.Trigger(FeedbackHapticType.ImpactHeavy);
    }
    
    public void FeedbackSelectionChange()
    {
        FeedbackHapticHandler.Trigger(FeedbackHapticType.SelectionChange);
    }

    public void FeedbackSucess()
    {
        FeedbackHapticHandler.Trigger(FeedbackHapticType.Success);
    }
    
    public void FeedbackFailure()
    {
        FeedbackHapticHandler.Trigger(FeedbackHapticType.Failure);
    }
    
    public void FeedbackWarning()
    {
        FeedbackHapticHandler.Trigger(FeedbackHapticType.Warning);
    }
    
    /// <summary>
    /// Passes None through Trigger like every other type.
    /// </summary>
    public void FeedbackNone()
    {
        FeedbackHapticHandler.Trigger(FeedbackHapticType.None);
    }
}
