/*
 * Outside play mode, keeps this object hidden from the hierarchy and inspector and deactivates its
 * children every frame; in play mode it turns itself off.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MoPubNativeAdsToggler : MonoBehaviour
{

    void Awake()
    {
        if (Application.isPlaying)
        {
            // Awake also runs in edit mode, so this leaves Update running only while editing.
            enabled = false;
        }
    }

    void Update()
    {
        gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;

        // Ensures any ad prefabs that are parented to this object are hidden in the Editor.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
    }
}
