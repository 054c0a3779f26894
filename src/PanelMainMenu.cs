using UnityEngine;

/// <summary>
/// The main menu. "Continue" is listed first, and only while a suspension save exists.
/// </summary>
public class PanelMainMenu : Menu {
	public const int ITEM_CONTINUE = 0;
	public const int ITEM_NEW_CAMPAIGN = 1;
	public const int ITEM_LOAD = 2;
	public const int ITEM_HIGHSCORE = 3;
	public const int ITEM_HIGHSCORE_2 = 4;
	public const int ITEM_OPTIONS = 5;

	private bool flagContinue;

	override protected void AddMenuItems() {
		startPosY = 0.3f;
		buttonDistanceY = 0.11f;
		if (flagContinue) {
			AddMenuItem("Continue");
		}
		AddMenuItem("New Campaign");
		AddMenuItem("Load Game");
		AddMenuItem("Highscore");
		AddMenuItem("Highscore 2");
		AddMenuItem("Options");
	}

	override public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction) {
		flagContinue = reg.gameSavesList.ExistsSuspensionFile();
		ResetMenuItems();
		base.Show(reg, callbackFunction);
	}

	/// <summary>
	/// Maps the tapped index to one of the ITEM_ constants.
	/// </summary>
	public int GetItem(int index) {
		return flagContinue ? index : index + 1;
	}
}
