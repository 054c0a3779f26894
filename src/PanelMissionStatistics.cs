/*
 * Post-battle statistics: builds one centred text block once, and on each Show writes the scenario
 * counters, then one line per ally. Allies on the battlefield's charList come first, then pool
 * units for which IsPoolCharacter holds. Any release closes the panel and calls back with 0.
 */
using UnityEngine;

/// <summary>
/// The counters of the scenario just finished and of the allies who fought; a tap closes it.
/// </summary>
public class PanelMissionStatistics : MonoBehaviour {
	private SystemRegistry mReg;
	private GUICallbackDelegate callInputHandler;
	private FontBasic fontStats;
	private MouseController mouseController = new MouseController();

	public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction) {
		mReg = reg;
		if (fontStats == null) {
			mReg.factory.CreateBackground(mReg, mReg.game.orthoCamera, transform);
			fontStats = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera);
			fontStats.transform.parent = transform;
			fontStats.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		}
		ScenarioStats s = mReg.sm.GetCurrentScenarioStats();
		// The trailing "^", together with the "^" each ally line starts with, leaves a blank line
		// before the ally list.
		string text = "Statistics^^Turns: " + mReg.sm.GetTurnNo() + "^Allies employed: " + s.statEmployedAllies + "^Tiles moved: " + s.statAlliesMoved
			+ "^Attacks: " + s.statAttacks + "^Damage dealt: " + s.statDamageDealt + "^Damage taken: " + s.statDamageTaken
			+ "^Opponents defeated: " + s.statEnemiesDefeated + "^Allies defeated: " + s.statAlliesDefeated + "^";
		FlexList allies = new FlexList();
		foreach (Char chr in mReg.charList) {
			if (chr.IsAlly()) {
				allies.Add(chr);
			}
		}
		foreach (Char chr in mReg.allyPool) {
			if (chr.IsPoolCharacter()) {
				allies.Add(chr);
			}
		}
		foreach (Char chr in allies) {
			text += "^" + chr.GetDisplayName() + ": kills " + chr.statNoOfKills + ", damage " + chr.statTotalDamageDirect + ", HP lost " + chr.statTotalHPLoss;
		}
		fontStats.SetText(text + "^^Tap to continue");
		// Centred after SetText, so the position fits the finished text.
		fontStats.SetPosition(fontStats.GetCenterX(), 0.08f, -1f);
		gameObject.SetActive(true);
		mouseController.Reset();
		callInputHandler = callbackFunction;
	}

	private void Update() {
		if (mouseController.IsButtonReleased()) {
			gameObject.SetActive(false);
			callInputHandler(0);
		}
	}
}
