/*
 * Keeps one persistent object that frees unused assets at startup, when the OS reports low memory,
 * and on each "reset_player" event.
 */
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

public class LowMemoryTrigger : MonoBehaviour
{
    private static LowMemoryTrigger instance;
    
    void Awake()
    {
        // This runs for every instance, including a duplicate that is destroyed just below.
        Resources.UnloadUnusedAssets();
        if (instance == null)
        {
            instance = this;
            // Only the first instance hooks this, so the handler is added once.
            Application.lowMemory += () => Resources.UnloadUnusedAssets();
            DontDestroyOnLoad(gameObject);
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>(
                "reset_player",
                gameObject,
                a=> Resources.UnloadUnusedAssets()
               );
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }
}
