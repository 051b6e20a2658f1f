/*
 * Drives the end-of-game screen: when shown with status ENDGAME it clears the shared "game" event
 * pool and runs the DuringEnable hook, and Home runs OnClick before asking the pager for the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.CustomUserData;


namespace AlreNor.Template {
	public class EndGameController : MonoBehaviour {
		protected PageManager pager;
		protected IapSave IapSaveModule;

		public void Init(PageManager pager) {
			this.pager = pager;
		}

		void Start() {
			IapSaveModule = DataSave.Get(IapSave.SAVE_KEY, new IapSave());
		}

		void OnEnable() {
			// The pager check skips the enable that happens before Init, and the status check
			// skips any activation outside the end page.
			if (pager != null &&  pager.Status == PAGE_STATUS.ENDGAME) {
				EventListenerCenter.DestroyPool("game");
				DuringEnable();
			}
		}

		protected virtual void DuringEnable() {
		}

		public void Home() {
			OnClick();
			GoToHome();
		}

		protected void GoToHome() {
			pager.DisplayHome();
		}

		protected virtual void OnClick() {
		}
	}
}
