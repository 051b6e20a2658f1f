/*
 * Switches among the menu, game and end-game canvases, keeping exactly one active and the status
 * in step with it. Start calls Init on each controller before the first DisplayHome, because they
 * ignore enables while their pager is null.
 */
using UnityEngine;


namespace AlreNor.Template {
	public class PageManager : MonoBehaviour {
		[SerializeField]
		private MenuController canvasMenu;
		[SerializeField]
		private GameController canvasGame;
		[SerializeField]
		private EndGameController canvasEndGame;
		private PAGE_STATUS status;

		public PAGE_STATUS Status {
			get {
				return status;
			}
		}

		virtual protected void Start() {
			canvasMenu.Init(this);
			canvasGame.Init(this);
			canvasEndGame.Init(this);

			DisplayHome();
		}

		virtual public void DisplayHome() {
			// Set before SetActive, since each controller's OnEnable reads the status to decide
			// whether to run its setup.
			status = PAGE_STATUS.MENU;
			canvasMenu.gameObject.SetActive(true);
			canvasGame.gameObject.SetActive(false);
			canvasEndGame.gameObject.SetActive(false);
		}

		virtual public void DisplayGame() {
			status = PAGE_STATUS.GAME;
			canvasGame.gameObject.SetActive(true);
			canvasMenu.gameObject.SetActive(false);
			canvasEndGame.gameObject.SetActive(false);
		}

		virtual public void DisplayEndGame() {
			status = PAGE_STATUS.ENDGAME;
			canvasEndGame.gameObject.SetActive(true);
			canvasMenu.gameObject.SetActive(false);
			canvasGame.gameObject.SetActive(false);
		}
	}
}
