/*
 * Which of the three template screens is shown; PageManager sets it before switching canvases.
 */
namespace AlreNor.Template {
	public enum PAGE_STATUS {
		MENU,
		GAME,
		ENDGAME
	}
}
