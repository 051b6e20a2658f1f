/*
 * A serializable UnityEvent that carries a Color, so listeners can be assigned in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ColorChangedEvent : UnityEvent<Color> { }
