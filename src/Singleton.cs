/*
 * Base of single-instance components. Instance is the existing component of type T, or of a
 * subclass when T is abstract, found in the loaded objects on first use and kept; a concrete T
 * with none loaded gets a new GameObject of its own.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null && !typeof(T).IsAbstract)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}
