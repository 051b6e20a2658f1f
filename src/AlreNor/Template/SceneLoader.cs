/*
 * On Start, loads the named hub scene additively, so the current scene stays loaded, and registers
 * a completion callback.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlreNor.Template {

	public class SceneLoader : MonoBehaviour{
		void Start () {
			AsyncOperation ao = SceneManager.LoadSceneAsync("AlreNorHUB", LoadSceneMode.Additive);
			ao.completed += delegate
			{
				var rootObject = SceneManager.GetSceneByName("AlreNorHUB").GetRootGameObjects()[0];
				var transform = rootObject.transform;
			};
		}
	}
}
