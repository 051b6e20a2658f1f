/*
 * Runs the play screen: when activated with status GAME it subscribes to the "death" flag in the
 * shared "game" event pool and chains BeforeEnable, DuringEnable and AfterEnable in that order. A
 * true death value, which StartLose sends, runs BeforeLose and AfterLose and then switches the
 * pager to the end screen.
 */
using AlreNor.Services.DevTools;
using AlreNor.Tools.Extensions;
using AlreNor.Services.DevTools.EventListener;
using RSG;
using UnityEngine;

namespace AlreNor.Template {
	public class GameController : MonoBehaviour {
		protected PageManager pager;
		protected ListenerPool GamePool;

		public void Init(PageManager pager) {
			this.pager = pager;
		}

		void OnEnable() {

			// Skips the enable that happens before PageManager calls Init, while pager is still
			// null, and any activation outside the game page.
			if (pager != null &&  pager.Status == PAGE_STATUS.GAME) {
				GamePool = EventListenerCenter.GetPool("game");
				GamePool.GetNotification<bool>("death").Subscribe(isDead => {
					// Only a true value ends the round; false values are ignored.
					if (isDead)
						{
							Lose();
						}
				}).TakeUntilDestroy(this);

				BeforeEnable().ThenInMainThread(res =>
					{
					return DuringEnable();
					}).ThenInMainThread(res => {
					return AfterEnable();
					}).Done();
			}
		}

		protected virtual IPromise<bool> BeforeEnable() {
			return Promise<bool>.Resolved(true);
		}

		protected virtual IPromise<bool> DuringEnable() {
			return Promise<bool>.Resolved(true);
		}

		protected virtual IPromise<bool> AfterEnable() {
			return Promise<bool>.Resolved(true);
		}

		public void StartLose() {
			GamePool.GetNotification<bool>("death").SetValueAndForceNotify (true);
		}

		private void Lose() {
			BeforeLose().ThenInMainThread(res => {
				// If BeforeLose resolves false, the lose sequence stops and the game page stays
				// shown.
				if (res) {
					AfterLose().Then(a => {
						pager.DisplayEndGame();
					});
				}
			}).Done();
		}

		protected virtual IPromise<bool> BeforeLose() {
			return Promise<bool>.Resolved(true);
		}

		protected virtual IPromise<bool> AfterLose() {
			return Promise<bool>.Resolved(true);
		}
	}
}
