/*
 * Stats tab: CreateContent builds MAX_ELEMENTS text lines and "+" buttons, once; InitContent shows
 * as many as the unit's focus has elements and rewrites all text. A "+" tap raises that element
 * through chr.focus and rebuilds the content. A tap on the name opens DlgInputField, whose
 * callback renames the unit.
 */
using UnityEngine;

/// <summary>
/// A unit's class, level, experience, HP and attributes, and its focus elements (attributes and
/// skills) with their levels; "+" spends a focus point on one. A tap on the name renames the unit.
/// </summary>
public class PanelCharacterStats : PanelCharacter {
	const int MAX_ELEMENTS = 8;
	private static readonly string[] ATTRIBUTE_NAMES = { "HP", "Attack", "Defence" };

	private FontBasic fontAttributes;
	private FontBasic fontPoints;
	private FontBasic[] fontElements = new FontBasic[MAX_ELEMENTS];
	private Button[] btnRaise = new Button[MAX_ELEMENTS];

	public static string GetFocusElementName(Char chr, int element) {
		// Element indices below NO_OF_ATTRIBUTES are attributes named from ATTRIBUTE_NAMES. Later
		// ones are the class's skills, shifted down, so element NO_OF_ATTRIBUTES maps to
		// skills[0].
		if (element < CharFocus.NO_OF_ATTRIBUTES) {
			return ATTRIBUTE_NAMES[element];
		}
		// Creates the skill object only to read its name for this unit.
		return SPMFactory.Create(null, chr.GetSpec().skills[element - CharFocus.NO_OF_ATTRIBUTES]).GetName(chr);
	}

	protected override void CreateContent() {
		CreateFont(0.7f, 0.15f, 0.16f).SetText("Tap the name to rename the unit.");
		fontAttributes = CreateFont(1f, 0.03f, 0.25f);
		fontPoints = CreateFont(1f, 0.45f, 0.25f);
		for (int i = 0; i < MAX_ELEMENTS; i++) {
			// Element rows are 0.07 apart; each "+" sits 0.015 above its text row.
			fontElements[i] = CreateFont(1f, 0.45f, 0.335f + i * 0.07f);
			btnRaise[i] = mReg.factory.CreateButton(mReg, gameObject.transform, "+", 0.84f, 0.32f + i * 0.07f);
		}
	}

	protected override void InitContent() {
		fontAttributes.SetText("Experience: " + chr.GetExp() + " / " + Char.EXP_PER_LVL + "^HP: " + chr.GetHP() + " / " + chr.GetMaxHP()
			+ "^Attack: " + chr.GetAtk() + "^Defence: " + chr.GetDef() + "^Movement: " + chr.GetMovRange(), 0f, 0.02f);
		int points = chr.focus.GetPoints();
		fontPoints.SetText("Focus points: " + points);
		for (int i = 0; i < MAX_ELEMENTS; i++) {
			bool used = i < chr.focus.GetNoOfElements();
			fontElements[i].gameObject.SetActive(used);
			// "+" shows only for allies with points left and with the element below MAX_LVL.
			btnRaise[i].gameObject.SetActive(used && chr.IsAlly() && points > 0 && chr.focus.GetLevel(i) < CharFocus.MAX_LVL);
			if (used) {
				fontElements[i].SetText(GetFocusElementName(chr, i) + ": focus " + chr.focus.GetLevel(i) + "/" + CharFocus.MAX_LVL);
			}
		}
	}

	protected override void HandleTap(Vector3 pos) {
		if (fontName.HitTest(pos)) {
			DlgInputField.GetInstance().Show(mReg, "Rename " + chr.GetDisplayName(), chr.GetDisplayName(), 16, CallbackRename);
			return;
		}
		for (int i = 0; i < MAX_ELEMENTS; i++) {
			// The activeSelf check keeps hidden buttons from taking taps.
			if (btnRaise[i].gameObject.activeSelf && btnRaise[i].HitTest(pos)) {
				chr.focus.Raise(i);
				// Rebuilding refreshes the point count and every button; spending the last point
				// hides all the "+" buttons.
				InitContent();
				return;
			}
		}
	}

	private void CallbackRename(string name) {
		chr.SetDisplayName(name);
		// InitContent never rewrites the name, so it is updated here directly.
		fontName.SetText(name);
	}
}
