using UnityEngine;

/// <summary>
/// Runs what happens between the user's inputs: units walking, the checks after a unit ended its
/// turn (events, the end of the user's turn), the computer's turn with the enemy and neutral units
/// and the mission result once the scenario is won or lost.
/// </summary>
public class CommandQueue {
	private SystemRegistry mReg;
	private bool flagCheckPending;
	private bool flagResultShown;
	private FlexList aiChars = new FlexList();	// units of the computer's turn still to act
	private Char aiChar;	// the unit acting; it strikes once it has walked
	private Char aiTarget;

	public CommandQueue(SystemRegistry reg) {
		mReg = reg;
	}

	/// <summary>
	/// A new scenario or a reload: nothing pending, no result shown.
	/// </summary>
	public void Reset() {
		flagCheckPending = false;
		flagResultShown = false;
		aiChars.Clear();
		aiChar = null;
	}

	/// <summary>
	/// Called every frame; returns whether the game stays busy. A tap during the computer's turn
	/// hurries it up.
	/// </summary>
	public bool ProcessCommands(bool isBusy, bool hurryUp) {
		foreach (Char chr in mReg.charList) {
			chr.UpdateWalk();
		}
		if (!mReg.game.IsUserTurn()) {
			if (Input.GetMouseButtonDown(0)) {
				mReg.game.SetHurryUp(true);
			}
			if (aiChar != null) {
				mReg.cursor.SetXY(aiChar.GetXY());
			}
		}
		if (isBusy) {
			return true;
		}
		if (mReg.sm.GetScenarioState() == Scenario.STATE_VICTORY || mReg.sm.GetScenarioState() == Scenario.STATE_DEFEAT) {
			if (!flagResultShown) {
				flagResultShown = true;
				mReg.game.ShowMissionResult();
			}
			return false;
		}
		if (flagCheckPending) {
			flagCheckPending = false;
			mReg.sm.ProcessEvents(GameEvent.EVT_TURN_ENDED);
			if (mReg.game.IsUserTurn() && GameOptions.flagAutoEndTurn && AllAlliesFinished()) {
				EndUserTurn();
			}
			return true;
		}
		if (!mReg.game.IsUserTurn()) {
			ProcessComputerTurn();
			return true;
		}
		return false;
	}

	private bool AllAlliesFinished() {
		foreach (Char chr in mReg.charList) {
			if (chr.IsAlly() && !chr.HasFinishedTurn()) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// An ally ending its turn on a treasure chest loots it, unless it is hidden or gave it up.
	/// </summary>
	public void SetFinishedTurnChar(Char chr, bool flag) {
		chr.SetFinishedTurn(flag);
		if (flag && chr.IsAlly() && chr.canLootChest && !chr.IsHidden() && mReg.charList.Contains(chr) && mReg.objList.IsTreasure(chr.GetX(), chr.GetY())) {
			mReg.objList.LootTreasure(chr);
		}
		flagCheckPending = true;
	}

	public void VisualizeNormalMode(Char chr) {
		mReg.mat.RemoveAffectedAreaTiles();
		mReg.action.VisualizeStartMode();
	}

	/// <summary>
	/// The computer's turn begins: the enemy units act first, then the neutral ones.
	/// </summary>
	public void EndUserTurn() {
		mReg.game.SetUserTurn(false);
		mReg.action.SetState(ManagerAction.ST_SELECTED);
		mReg.game.panelHud.SetButtonMode(0);
		mReg.mat.RemoveAffectedAreaTiles();
		aiChars.Clear();
		foreach (Char chr in mReg.charList) {
			if (chr.IsEnemy()) {
				aiChars.Add(chr);
			}
		}
		foreach (Char chr in mReg.charList) {
			if (!chr.IsAlly() && !chr.IsEnemy()) {
				aiChars.Add(chr);
			}
		}
	}

	/// <summary>
	/// One step of the computer's turn: the unit that walked strikes if it can, or the next unit
	/// (not knocked out or bewitched) goes for the nearest opponent not hidden or protected: it
	/// strikes from where it stands, or walks to a free tile of its range from which it can strike,
	/// else to the one nearest to the opponent.
	/// </summary>
	private void ProcessComputerTurn() {
		if (aiChar != null) {
			if (aiTarget != null && mReg.charList.Contains(aiChar) && mReg.charList.Contains(aiTarget) && mReg.ce.CanAttack(aiChar, aiTarget)) {
				mReg.ce.Attack(aiChar, aiTarget, aiChar.GetAtk(), aiChar.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(aiChar));
			}
			SetFinishedTurnChar(aiChar, true);
			aiChar = null;
			return;
		}
		while (aiChars.Count > 0) {
			Char chr = aiChars.GetChar(0);
			aiChars.RemoveAt(0);
			if (!mReg.charList.Contains(chr) || chr.GetTurnsStillKnockedOut() > 0 || chr.IsBewitched()) {
				continue;
			}
			aiChar = chr;
			aiTarget = null;
			mReg.cursor.SetXY(chr.GetXY());
			foreach (Char c in mReg.charList) {
				if (Faction.IsWarBetween(c.GetFaction(), chr.GetFaction()) && !c.IsHiddenOrProtected() && (aiTarget == null || chr.GetXY().GetDistance(c.GetXY()) < chr.GetXY().GetDistance(aiTarget.GetXY()))) {
					aiTarget = c;
				}
			}
			if (aiTarget != null && !mReg.ce.CanAttack(chr, aiTarget)) {
				CoordList range = mReg.mat.GetMovementRange(chr);
				Coord best = chr.GetXY();
				int bestScore = int.MaxValue;
				foreach (Coord c in range) {
					int score = (ActRng.IsInRange(c, aiTarget.GetXY(), chr.GetRangeType()) ? 0 : 1000) + c.GetDistance(aiTarget.GetXY());
					if (score < bestScore && (mReg.charList.Get(c) == null || mReg.charList.Get(c) == chr)) {
						best = c;
						bestScore = score;
					}
				}
				chr.MoveTo(best, GameConfiguration.CHAR_MOVE_SPEED, range);
			}
			return;
		}
		StartUserTurn();
	}

	/// <summary>
	/// The user's next turn: the turn counter rises, every unit may act again (unless still knocked
	/// out), knocked-out units recover a turn, protection ends and buffs run down.
	/// </summary>
	private void StartUserTurn() {
		mReg.sm.SetTurnNo(mReg.sm.GetTurnNo() + 1);
		foreach (Char chr in mReg.charList) {
			chr.SetTurnsStillKnockedOut(Mathf.Max(0, chr.GetTurnsStillKnockedOut() - 1));
			chr.SetFinishedTurn(chr.GetTurnsStillKnockedOut() > 0);
			chr.RemoveCondition(Char.CONDITION_PROTECTED);
			chr.canLootChest = true;
			if (chr.IsAlly()) {
				chr.statTurnsSurvived++;
			}
		}
		foreach (Char chr in mReg.allyPool) {
			chr.SetTurnsStillKnockedOut(Mathf.Max(0, chr.GetTurnsStillKnockedOut() - 1));
		}
		mReg.buffList.CountDown();
		mReg.game.SetHurryUp(false);
		mReg.game.SetUserTurn(true);
		mReg.action.SetState(ManagerAction.ST_START);
		mReg.game.panelHud.SetButtonMode(1);
		mReg.game.SaveAtUserTurnStart();
	}
}
