/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using UnityEngine.Events;

public class GravityController : MonoBehaviour
{
    
}
