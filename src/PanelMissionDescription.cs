/*
 * Pre-battle briefing. Widgets are built on the first Show, with a null fontTitle marking that,
 * and every Show sets the texts and centres each line at a fixed height. Any mouse release hides
 * the panel and calls back with 0.
 */
using UnityEngine;

/// <summary>
/// Shown before a battle: the scenario's title, level and goal; a tap goes on.
/// </summary>
public class PanelMissionDescription : MonoBehaviour {
	private SystemRegistry mReg;
	private GUICallbackDelegate callInputHandler;
	private FontBasic fontTitle;
	private FontBasic fontLevel;
	private FontBasic fontGoal;
	private FontBasic fontHint;
	private MouseController mouseController = new MouseController();

	/// <summary>
	/// Each font's colour is set once, when it is created.
	/// </summary>
	private FontBasic NewFont(float scale, int color) {
		FontBasic font = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, scale);
		font.transform.parent = transform;
		font.SetColorMaterial(color);
		return font;
	}

	public void Show(SystemRegistry reg, string title, int level, string goal, GUICallbackDelegate callbackFunction) {
		mReg = reg;
		if (fontTitle == null) {
			mReg.factory.CreateBackground(mReg, mReg.game.orthoCamera, transform);
			fontTitle = NewFont(1.5f, GameConfiguration.COLOR_TEXT);
			fontLevel = NewFont(1f, GameConfiguration.COLOR_HUD);
			fontGoal = NewFont(1f, GameConfiguration.COLOR_TEXT);
			fontHint = NewFont(0.9f, GameConfiguration.COLOR_HUD);
		}
		fontTitle.SetText(title);
		// Centred only after SetText, so the centre reflects the new text.
		fontTitle.SetPosition(fontTitle.GetCenterX(), 0.2f, -1f);
		fontLevel.SetText("Level " + level);
		fontLevel.SetPosition(fontLevel.GetCenterX(), 0.3f, -1f);
		fontGoal.SetText(goal, 0.7f, 0f);
		fontGoal.SetPosition(fontGoal.GetCenterX(), 0.42f, -1f);
		fontHint.SetText("Tap to continue");
		fontHint.SetPosition(fontHint.GetCenterX(), 0.85f, -1f);
		gameObject.SetActive(true);
		mouseController.Reset();
		callInputHandler = callbackFunction;
	}

	/// <summary>
	/// No button here: any release closes the panel.
	/// </summary>
	private void Update() {
		if (mouseController.IsButtonReleased()) {
			gameObject.SetActive(false);
			callInputHandler(0);
		}
	}
}
