using UnityEngine;

/// <summary>
/// The actions of the selected unit in the right column: wait (0), attack (1) and its skills (2
/// on). A tap returns the action through the callback; the panel stays until ManagerAction hides it.
/// A long press on a skill makes it the unit's default skill (chosen when the unit is selected), on
/// wait or attack clears it.
/// </summary>
public class PanelAction : MonoBehaviour {
	private SystemRegistry mReg;
	private Char chr;
	private GUICallbackDelegateActionPanel callInputHandler;
	private FlexList buttons = new FlexList();	// Button
	private MouseController mouseController = new MouseController();
	private float pressTime;

	public void Show(SystemRegistry reg, Char chr, GUICallbackDelegateActionPanel cb) {
		mReg = reg;
		this.chr = chr;
		callInputHandler = cb;
		int[] skills = chr.GetSpec().skills;
		for (int i = buttons.Count; i < skills.Length + 2; i++) {
			Button button = mReg.factory.CreateButton(mReg, false);
			button.transform.parent = transform;
			button.SetPosition(GameConfiguration.BUTTON_RIGHT_X, 0.1f + 0.075f * i, -1f);
			buttons.Add(button);
		}
		for (int i = 0; i < buttons.Count; i++) {
			Button button = (Button)buttons[i];
			button.gameObject.SetActive(i < skills.Length + 2);
			button.SetText(i == 0 ? "Wait" : i == 1 ? "Attack" : i < skills.Length + 2 ? SPMFactory.Create(mReg, skills[i - 2]).GetName(chr) : "");
		}
		SetActive(true);
		mouseController.Reset();
	}

	/// <summary>
	/// Chooses the unit's default skill as if its button had been tapped.
	/// </summary>
	public void PreselectAction(int skill) {
		Choose(System.Array.IndexOf(chr.GetSpec().skills, skill) + 2, false);
	}

	public void SetActive(bool flag) {
		gameObject.SetActive(flag);
	}

	private void Choose(int item, bool flagLongPress) {
		if (flagLongPress) {
			chr.defaultSkill = item >= 2 ? chr.GetSpec().skills[item - 2] : -1;
		}
		if (item >= 2) {
			chr.SetSPMUsed(SPMFactory.Create(mReg, chr.GetSpec().skills[item - 2]));
		}
		callInputHandler(item, flagLongPress);
	}

	private void Update() {
		if (Input.GetMouseButtonDown(0)) {
			pressTime = Time.time;
		}
		if (mouseController.IsButtonReleased() && mReg.game.isHudInputActive && !mReg.game.isBusy) {
			for (int i = 0; i < buttons.Count; i++) {
				Button button = (Button)buttons[i];
				if (button.gameObject.activeSelf && button.HitTest(Input.mousePosition)) {
					Choose(i, Time.time - pressTime > GameConfiguration.LONG_TAP_TIMER);
					return;
				}
			}
		}
	}
}
