/*
 * Concrete UnityEvent type whose listeners receive three float arguments.
 */
using UnityEngine.Events;

public class HSVChangedEvent : UnityEvent<float,float,float>
{

}
