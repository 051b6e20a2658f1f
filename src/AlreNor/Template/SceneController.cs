/*
 * Sets up the hub scene: InitScene removes this scene's camera, targets the loader video at the
 * main camera, enables the hub page controller and triggers Open, while Close triggers the closing
 * animation.
 */
using AlreNor.Services.DevTools;
using AlreNor.Tools.Unity;
using AlreNor.Hub;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

namespace AlreNor.Template {
	public class SceneController : ASceneController {
		[SerializeField]
		private Camera SceneCamera;
		[SerializeField]
		private Canvas[] canvases;
		[SerializeField]
		private Animator anim;
		[SerializeField]
		private VideoPlayer loaderPlayer;
		[SerializeField]
		private HubPageController hubPageContoller;

		public override void InitScene()
		{
			Destroy(SceneCamera.gameObject);

			loaderPlayer.targetCamera = Camera.main;
			hubPageContoller.enabled = true;

			Open();
		}

		protected void Open()
		{
			anim.SetTrigger("Open");
		}

		public void Close()
		{
			anim.SetTrigger("Close");
			Sequence.Run(delegate
			{
				// Skips the destroy if this object was already destroyed during the 0.7-second
				// wait.
				if (this) {
					Destroy(gameObject);
				}
			},0.7f);
		}
	}
}
