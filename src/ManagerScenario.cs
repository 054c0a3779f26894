using UnityEngine;

public class ManagerScenario {
	private SystemRegistry mReg;
	private int scenarioState = Scenario.STATE_NEUTRAL;
	private bool flagCanBeFinished;
	private int scenId;
	private int turnNo;

	public ManagerScenario(SystemRegistry reg) {
		mReg = reg;
	}
	public bool CanBeFinished() {
		return flagCanBeFinished;
	}
	public RewardList collectedChests = new RewardList();
	public TileGrid CreateScenario(string campaignId, int scenId, bool flag) {
		throw new System.NotImplementedException();
	}
	public bool flagNewAllyAvailable;
	public bool flagNewMercenaryAvailable;
	public string GetCampaignId() {
		throw new System.NotImplementedException();
	}
	public CampaignRecord GetCampaignRecord() {
		throw new System.NotImplementedException();
	}
	public ScenarioStats GetCurrentScenarioStats() {
		throw new System.NotImplementedException();
	}
	public int GetScenarioState() {
		return scenarioState;
	}
	public int GetScenId() {
		return scenId;
	}
	public int GetSpecialSpawnLvl() {
		throw new System.NotImplementedException();
	}
	public int GetTurnNo() {
		return turnNo;
	}
	public string randomName;
	public void SetCanBeFinished(bool f) {
		flagCanBeFinished = f;
	}
	public void SetScenarioState(int s) {
		scenarioState = s;
	}
	public void SetScenId(int id) {
		scenId = id;
	}
	public void SetTurnNo(int n) {
		turnNo = n;
	}
}
