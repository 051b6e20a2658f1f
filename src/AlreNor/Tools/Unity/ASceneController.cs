using System;
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlreNor.Tools.Unity
{
    /// <summary>
    /// Root component of a scene opened over the current one (hub, cross-promo interstitial).
    /// LoadSceneAsync loads the scene additively, calls InitScene on its root ASceneController and
    /// resolves with it.
    /// </summary>
    public abstract class ASceneController : MonoBehaviour
    {
        public abstract void InitScene();

        /// <param name="sceneName">Scene name as in the build settings.</param>
        /// <param name="dontDestroyOnLoad">Keep the scene's root when another scene replaces the current one.</param>
        public static IPromise<ASceneController> LoadSceneAsync(string sceneName, bool dontDestroyOnLoad)
        {
            Promise<ASceneController> promise = new Promise<ASceneController>();

            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive).completed += operation =>
            {
                foreach (GameObject rootObject in SceneManager.GetSceneByName(sceneName).GetRootGameObjects())
                {
                    ASceneController sceneController = rootObject.GetComponent<ASceneController>();
                    if (sceneController == null)
                        continue;

                    if (dontDestroyOnLoad)
                        DontDestroyOnLoad(rootObject);

                    sceneController.InitScene();
                    promise.Resolve(sceneController);
                    return;
                }

                promise.Reject(new Exception("No root ASceneController found in scene " + sceneName));
            };

            return promise;
        }
    }
}
