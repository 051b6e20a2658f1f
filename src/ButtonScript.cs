/*
 * Button handlers that fire the "trigger" event with a CustomEvent, flagged true in one and false
 * in the other.
 */
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Event;
using UnityEngine;
using static EventTest;

public class ButtonScript : MonoBehaviour
{
    public void TriggerAndShouldShow()
    {
        EventDispatcher.Trigger<CustomEvent>("trigger", new CustomEvent(true, "the message should be shown"));
    }
    public void TriggerAndShouldNotShow()
    {
        EventDispatcher.Trigger<CustomEvent>("trigger", new CustomEvent(false, "the message should not be shown"));
    }
}
