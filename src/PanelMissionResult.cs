/*
 * Result screen. On each Show the title and its colour follow the scenario state, and on a victory
 * one line per reward and per collected chest is listed under "Rewards:". These lines reuse a
 * growing set of fonts: all are hidden first, and AddLine creates a new one only when the index
 * reaches the set's size. Update closes on a Replay or Continue tap and leaves flagReplayChosen
 * for the caller to read.
 */
using UnityEngine;

/// <summary>
/// The outcome of a scenario: victory with its rewards and the chests collected, or defeat; then
/// replay (flagReplayChosen) or continue.
/// </summary>
public class PanelMissionResult : MonoBehaviour {
	public bool flagReplayChosen;

	private SystemRegistry mReg;
	private GUICallbackDelegate callInputHandler;
	private FontBasic fontTitle;
	private FlexList fontRewards = new FlexList();	// FontBasic
	private Button btnReplay;
	private Button btnContinue;
	private MouseController mouseController = new MouseController();

	private FontBasic NewFont(float scale) {
		FontBasic font = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, scale);
		font.transform.parent = transform;
		return font;
	}

	private void AddLine(int i, string text, int color) {
		// Indices arrive in order from 0, so i is never above Count; reaching it adds one font.
		if (i == fontRewards.Count) {
			fontRewards.Add(NewFont(1f));
		}
		FontBasic font = (FontBasic)fontRewards[i];
		font.SetText(text);
		font.SetColorMaterial(color);
		font.SetPosition(font.GetCenterX(), 0.3f + 0.05f * i, -1f);
		font.SetActive(true);
	}

	public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction) {
		mReg = reg;
		if (fontTitle == null) {
			mReg.factory.CreateBackground(mReg, mReg.game.orthoCamera, transform);
			fontTitle = NewFont(1.5f);
			btnReplay = mReg.factory.CreateButton(mReg, transform, "Replay", 0.3f, 0.85f);
			btnContinue = mReg.factory.CreateButton(mReg, transform, "Continue", 0.57f, 0.85f);
		}
		bool victory = mReg.sm.GetScenarioState() == Scenario.STATE_VICTORY;
		fontTitle.SetText(victory ? "Victory!" : "Defeat");
		fontTitle.SetColorMaterial(victory ? GameConfiguration.COLOR_GREEN : GameConfiguration.COLOR_RED);
		fontTitle.SetPosition(fontTitle.GetCenterX(), 0.15f, -1f);
		// Hides lines left over from an earlier Show that listed more of them.
		foreach (FontBasic font in fontRewards) {
			font.SetActive(false);
		}
		int n = 0;
		if (victory) {
			AddLine(n++, "Rewards:", GameConfiguration.COLOR_TEXT);
			for (int i = 0; i < mReg.sm.rewards.Count; i++) {
				AddLine(n++, mReg.sm.rewards[i].GetText(mReg), mReg.sm.rewards[i].GetColor(mReg));
			}
			for (int i = 0; i < mReg.sm.collectedChests.Count; i++) {
				AddLine(n++, "Chest: " + mReg.sm.collectedChests[i].GetText(mReg), mReg.sm.collectedChests[i].GetColor(mReg));
			}
		}
		// Cleared so an earlier replay choice doesn't carry over.
		flagReplayChosen = false;
		gameObject.SetActive(true);
		mouseController.Reset();
		callInputHandler = callbackFunction;
	}

	private void Update() {
		if (mouseController.IsButtonReleased()) {
			// Set on every release, but it only matters once a button hit closes the panel.
			flagReplayChosen = btnReplay.HitTest(Input.mousePosition);
			if (flagReplayChosen || btnContinue.HitTest(Input.mousePosition)) {
				gameObject.SetActive(false);
				callInputHandler(0);
			}
		}
	}
}
