	/*
	 * Makes the object's Button, adding one if it is missing, load the scene named by
	 * TargetSceneName when clicked; the name is read at click time.
	 */
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using UnityEngine.UI;

	namespace AlreNor.Services.DevTools.SceneNavigation.Unity{
		public class GoToSceneComponent : MonoBehaviour {
			public string TargetSceneName;
			// Use this for initialization
			private void Start () {
				var btn = gameObject.GetComponent<Button>();
				if(btn == null)
					btn = gameObject.AddComponent<Button>();
				btn.onClick.AddListener(()=>{SceneManager.LoadScene(TargetSceneName);});
			}
		}
	}
