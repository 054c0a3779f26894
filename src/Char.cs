using UnityEngine;

public class Char {
	public bool IsWalking() {
		throw new System.NotImplementedException();
	}

	public void AddCondition(byte c) {
		throw new System.NotImplementedException();
	}
	public bool canLootChest;
	public bool CanUseSPM(int spmId) {
		throw new System.NotImplementedException();
	}
	public int defaultSkill;
	public MiniItem[] equipment;
	public void FaceWest(bool flag) {
		throw new System.NotImplementedException();
	}
	public CharFocus focus;
	public int GetAgg() {
		throw new System.NotImplementedException();
	}
	public Coord GetAICourierTarget() {
		throw new System.NotImplementedException();
	}
	public int GetAIRole() {
		throw new System.NotImplementedException();
	}
	public Coord GetAIWaypoint1() {
		throw new System.NotImplementedException();
	}
	public Coord GetAIWaypoint2() {
		throw new System.NotImplementedException();
	}
	public int GetAtk() {
		throw new System.NotImplementedException();
	}
	public int GetAtkType() {
		throw new System.NotImplementedException();
	}
	public byte GetClassId() {
		throw new System.NotImplementedException();
	}
	public byte GetConditions() {
		throw new System.NotImplementedException();
	}
	public string GetDisplayName() {
		throw new System.NotImplementedException();
	}
	public int GetEliteLvl() {
		throw new System.NotImplementedException();
	}
	public int GetExp() {
		throw new System.NotImplementedException();
	}
	public int GetFaction() {
		throw new System.NotImplementedException();
	}
	public string GetFirstName() {
		throw new System.NotImplementedException();
	}
	public int GetHP() {
		throw new System.NotImplementedException();
	}
	public int GetLvl() {
		throw new System.NotImplementedException();
	}
	public int GetMovRange() {
		throw new System.NotImplementedException();
	}
	public int GetMP() {
		throw new System.NotImplementedException();
	}
	public int GetNoOfTimesDefeated() {
		throw new System.NotImplementedException();
	}
	public int GetPortraitIndex() {
		throw new System.NotImplementedException();
	}
	public int GetRangeType() {
		throw new System.NotImplementedException();
	}
	public static int GetSilver() {
		throw new System.NotImplementedException();
	}
	public SPM GetSPMUsed() {
		throw new System.NotImplementedException();
	}
	public int GetTurnsStillKnockedOut() {
		throw new System.NotImplementedException();
	}
	public int GetX() {
		throw new System.NotImplementedException();
	}
	public Coord GetXY() {
		throw new System.NotImplementedException();
	}
	public int GetY() {
		throw new System.NotImplementedException();
	}
	public bool HasFinishedTurn() {
		throw new System.NotImplementedException();
	}
	public bool IsActionInvokedFromPool() {
		throw new System.NotImplementedException();
	}
	public bool IsAlly() {
		throw new System.NotImplementedException();
	}
	public bool IsBewitched() {
		throw new System.NotImplementedException();
	}
	public bool IsEnemy() {
		throw new System.NotImplementedException();
	}
	public bool IsFacingWest() {
		throw new System.NotImplementedException();
	}
	public bool IsHidden() {
		throw new System.NotImplementedException();
	}
	public bool IsHiddenOrProtected() {
		throw new System.NotImplementedException();
	}
	public bool IsKeyChar() {
		throw new System.NotImplementedException();
	}
	public bool IsPoolCharacter() {
		throw new System.NotImplementedException();
	}
	public bool IsSummoned() {
		throw new System.NotImplementedException();
	}
	public void MoveTo(Coord target, float speed, CoordList movCoords) {
		throw new System.NotImplementedException();
	}
	public int pendingHPLoss;
	public void SetActionInvokedFromPool(bool f) {
		throw new System.NotImplementedException();
	}
	public void SetAgg(int a) {
		throw new System.NotImplementedException();
	}
	public void SetAICourierTarget(Coord c) {
		throw new System.NotImplementedException();
	}
	public void SetAIRole(int r) {
		throw new System.NotImplementedException();
	}
	public void SetAIWaypoint1(Coord c) {
		throw new System.NotImplementedException();
	}
	public void SetAIWaypoint2(Coord c) {
		throw new System.NotImplementedException();
	}
	public void SetCharBlockedForThisTurn() {
		throw new System.NotImplementedException();
	}
	public void SetExp(int e) {
		throw new System.NotImplementedException();
	}
	public void SetFinishedTurn(bool f) {
		throw new System.NotImplementedException();
	}
	public void SetHidden(bool f) {
		throw new System.NotImplementedException();
	}
	public void SetHP(int hp) {
		throw new System.NotImplementedException();
	}
	public void SetMP(int mp) {
		throw new System.NotImplementedException();
	}
	public void SetNoOfTimesDefeated(int n) {
		throw new System.NotImplementedException();
	}
	public void SetPoolCharacter(bool f) {
		throw new System.NotImplementedException();
	}
	public static void SetSilver(int silver) {
		throw new System.NotImplementedException();
	}
	public void SetSPMUsed(SPM spm) {
		throw new System.NotImplementedException();
	}
	public void SetTurnsStillKnockedOut(int t) {
		throw new System.NotImplementedException();
	}
	public void SetXY(int x, int y) {
		throw new System.NotImplementedException();
	}
	public int statChestsCollected;
	public int statDamageThisTurn;
	public int statEmployed;
	public int statGoldLooted;
	public int statHealingDone;
	public int statHealingReceived;
	public int statItemsLooted;
	public int statMaxDamage;
	public int statMoved;
	public int statNoOfAttacks;
	public int statNoOfDeaths;
	public int statNoOfKills;
	public int statNoOfTimesAttacked;
	public int statOutpostsConquered;
	public int statPillarsConquered;
	public int statTotalDamageDirect;
	public int statTotalDamageRetaliation;
	public int statTotalHPLoss;
	public int statTurnsSurvived;
	public int statUnitsAffectedBySkills;
	public const int TEAM_ALLY = 0;
	public const int TEAM_ENEMY = 1;
	public bool tempMarker;
}
