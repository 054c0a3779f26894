using UnityEngine;

/// <summary>
/// The battlefield cursor: the tile the player is pointing at, in one of the modes normal, attack,
/// skill, talk or walk, with an optional text beside it (the skill's cursor text).
/// </summary>
public class GridCursor : MonoBehaviour {
	public const string MODE_NORMAL = "normal";
	public const string MODE_ATTACK = "attack";
	public const string MODE_SPM = "skill";
	public const string MODE_TALK = "talk";
	public const string MODE_WALK = "walk";

	private SystemRegistry mReg;
	private Coord pos = new Coord(1, 1);
	private string mode = MODE_NORMAL;
	private string text = string.Empty;
	private bool flagInvisible;

	public void Init(SystemRegistry reg) {
		mReg = reg;
	}

	public int GetX() {
		return pos.GetX();
	}

	public int GetY() {
		return pos.GetY();
	}

	/// <summary>
	/// A copy, so callers may keep it while the cursor moves on.
	/// </summary>
	public Coord GetXY() {
		return new Coord(pos.GetX(), pos.GetY());
	}

	public void SetXY(Coord c) {
		SetXY(c.GetX(), c.GetY());
	}

	public void SetXY(int x, int y) {
		pos.Set(x, y);
		transform.position = mReg.tileGrid.GetWorldPosition(x, y);
	}

	public void SetActive(bool flag) {
		gameObject.SetActive(flag);
	}

	public void SetInvisible(bool flag) {
		flagInvisible = flag;
	}

	public bool IsInvisible() {
		return flagInvisible;
	}

	public void SetText(string text) {
		this.text = text == null ? string.Empty : text;
	}

	public string GetText() {
		return text;
	}

	public string GetMode() {
		return mode;
	}

	public void SetCursorNormal() {
		mode = MODE_NORMAL;
		text = string.Empty;
	}

	public void SetCursorAttack() {
		mode = MODE_ATTACK;
		text = string.Empty;
	}

	/// <summary>
	/// The skill mode shows the text of the acting unit's skill.
	/// </summary>
	public void SetCursorSPM() {
		mode = MODE_SPM;
		Char chr = mReg.ce.GetActionChar();
		if (chr != null && chr.GetSPMUsed() != null) {
			text = chr.GetSPMUsed().GetCursorText(chr);
		}
	}

	public void SetCursorTalk() {
		mode = MODE_TALK;
	}

	public void SetCursorWalk() {
		mode = MODE_WALK;
	}

	/// <summary>
	/// The cursor walks with a moving unit; it is busy while a unit of the list still walks.
	/// </summary>
	public bool IsWalking() {
		return mode == MODE_WALK && mReg.charList != null && mReg.charList.IsBusy();
	}

	public bool IsBusy() {
		return IsWalking();
	}
}
