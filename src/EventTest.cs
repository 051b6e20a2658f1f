/*
 * Registers a listener for "trigger" events carrying CustomEvent, tied to this object's
 * ComponentListenerRef, which RequireComponent guarantees. Of the two delegates, one logs Message
 * and the other returns ShouldTrigger.
 */
using AlreNor.Services.DevTools.Event;
using UnityEngine;

[RequireComponent(typeof (ComponentListenerRef))]
public class EventTest : MonoBehaviour
{
    void Start()
    {
        EventDispatcher.Listen<CustomEvent>(GetComponent<ComponentListenerRef>(), "trigger", e=> Debug.Log(e.Message), e=>
            {
                return e.ShouldTrigger;
            });
    }

    internal class CustomEvent
    {
        public bool ShouldTrigger;
        public string Message;
        
        public CustomEvent(bool shouldTrigger,  string message)
        {
            ShouldTrigger = shouldTrigger;
            Message = message;
        }
    }
}
