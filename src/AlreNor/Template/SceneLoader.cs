/*
 * On Start, loads the named hub scene additively, so the current scene stays loaded, and once it is
 * loaded starts it (InitScene on the scene controller of its root object).
 */
using AlreNor.Tools.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlreNor.Template {

	public class SceneLoader : MonoBehaviour{
		void Start () {
			AsyncOperation loading = SceneManager.LoadSceneAsync("AlreNorHUB", LoadSceneMode.Additive);
			loading.completed += delegate
			{
				var rootObject = SceneManager.GetSceneByName("AlreNorHUB").GetRootGameObjects()[0];
				rootObject.GetComponent<ASceneController>().InitScene();
			};
		}
	}
}
