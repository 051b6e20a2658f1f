/*
 * Runs the menu screen: on activation with status MENU it waits for the BeforeEnable hook, clears
 * the play guard and calls AfterEnable. Play waits for BeforePlay and then asks the pager to show
 * the game screen.
 */
using AlreNor.Services.DevTools;
using AlreNor.Tools.Extensions;
using AlreNor.Services.DevTools.EventListener;
using RSG;
using UnityEngine;

namespace AlreNor.Template {
	public class MenuController : MonoBehaviour {
		protected PageManager pager;
		private bool alreadyClickPlay = false;

		public void Init(PageManager pager) {
			this.pager = pager;
		}

		void OnEnable() {
			if (pager != null &&  pager.Status == PAGE_STATUS.MENU) {
				BeforeEnable().ThenInMainThread(a => {
					alreadyClickPlay = false;
					AfterEnable();
				});
			}
		}

		protected virtual IPromise<bool> BeforeEnable() {
			return Promise<bool>.Resolved(true);
		}

		protected void AfterEnable() {
			
		}

		protected virtual IPromise<bool> BeforePlay() {
			return Promise<bool>.Resolved(true);
		}

		public void Play() {
			// alreadyClickPlay blocks repeated taps while BeforePlay is pending, so DisplayGame
			// runs once per wait.
			if (pager.Status == PAGE_STATUS.MENU && alreadyClickPlay == false) {
				alreadyClickPlay = !alreadyClickPlay;
				BeforePlay().ThenInMainThread(a => {
					alreadyClickPlay = false;
					pager.DisplayGame();
				});
			}
		}
	}
}
