using UnityEngine;
using System.IO;

/// <summary>
/// The scenario being played: its campaign, id, turn and state, and what its file holds (goal,
/// grid, objects, units, events and rewards).
///
/// File format (Resources/scenarios/[campaignId]_[scenId].bytes, Java DataOutputStream style, read
/// through Platform): UTF goal; int cols, int rows, then one UTF string per row with a character
/// per tile ('#' blocked, anything else walkable); int count of objects, each int type (Obj.TYPE_),
/// int x, int y, UTF info; int count of units, each int classId, int lvl, UTF firstName, UTF
/// displayName, int x, int y, int faction, int eliteLvl, int keyChar (0 or 1); int count of events,
/// each int eventType, int actionType, UTF charName, int number, int x, int y, int x2, int y2, int
/// count of conversation rows, each UTF speaker and UTF text; int count of rewards, each int type,
/// int subType, int lvlAmount, UTF info.
/// </summary>
public class ManagerScenario {
	/// <summary>
	/// A unit as the scenario file places it; GameService.StartScenario creates it.
	/// </summary>
	public class UnitRecord {
		public byte classId;
		public int lvl;
		public string firstName;
		public string displayName;
		public int x;
		public int y;
		public int faction;
		public int eliteLvl;
		public bool keyChar;
	}

	private SystemRegistry mReg;
	private string campaignId = string.Empty;
	private int scenId;
	private int turnNo;
	private int scenarioState = Scenario.STATE_NEUTRAL;
	private bool flagCanBeFinished;
	private ScenarioStats currentScenarioStats = new ScenarioStats();

	// what the scenario file holds
	public string goal = string.Empty;
	public FlexList objects = new FlexList();	// Obj
	public FlexList units = new FlexList();		// UnitRecord
	public FlexList events = new FlexList();	// GameEvent
	public RewardList rewards = new RewardList();

	public RewardList collectedChests = new RewardList();
	public bool flagNewAllyAvailable;
	public bool flagNewMercenaryAvailable;
	public string randomName;

	public ManagerScenario(SystemRegistry reg) {
		mReg = reg;
	}

	/// <summary>
	/// Reads the scenario file and builds its grid and events; objects and units are only read, for
	/// StartScenario to place (a loaded save brings its own, and its chests collected).
	/// flagAutosave rebuilds the camp from the autosave: the turn starts at 0.
	/// </summary>
	public TileGrid CreateScenario(string campaignId, int scenId, bool flagAutosave) {
		this.campaignId = campaignId;
		this.scenId = scenId;
		if (flagAutosave) {
			turnNo = 0;
		}
		scenarioState = Scenario.STATE_NEUTRAL;
		flagCanBeFinished = false;
		currentScenarioStats = new ScenarioStats();
		objects = new FlexList();
		units = new FlexList();
		events = new FlexList();
		rewards = new RewardList();

		TextAsset textAsset = Resources.Load("scenarios/" + campaignId + "_" + scenId) as TextAsset;
		using (BinaryReader br = new BinaryReader(new MemoryStream(textAsset.bytes))) {
			goal = Platform.ReadJavaString(br);
			int cols = Platform.ReadJavaInt(br);
			int rows = Platform.ReadJavaInt(br);
			int[,] tiles = new int[rows, cols];
			for (int r = 0; r < rows; r++) {
				string row = Platform.ReadJavaString(br);
				for (int c = 0; c < cols; c++) {
					tiles[r, c] = row[c] == '#' ? 0 : 1;
				}
			}
			int n = Platform.ReadJavaInt(br);
			for (int i = 0; i < n; i++) {
				byte type = (byte)Platform.ReadJavaInt(br);
				int x = Platform.ReadJavaInt(br);
				int y = Platform.ReadJavaInt(br);
				objects.Add(new Obj(type, Platform.ReadJavaString(br), x, y));
			}
			n = Platform.ReadJavaInt(br);
			for (int i = 0; i < n; i++) {
				UnitRecord u = new UnitRecord();
				u.classId = (byte)Platform.ReadJavaInt(br);
				u.lvl = Platform.ReadJavaInt(br);
				u.firstName = Platform.ReadJavaString(br);
				u.displayName = Platform.ReadJavaString(br);
				u.x = Platform.ReadJavaInt(br);
				u.y = Platform.ReadJavaInt(br);
				u.faction = Platform.ReadJavaInt(br);
				u.eliteLvl = Platform.ReadJavaInt(br);
				u.keyChar = Platform.ReadJavaInt(br) != 0;
				units.Add(u);
			}
			n = Platform.ReadJavaInt(br);
			for (int i = 0; i < n; i++) {
				int eventType = Platform.ReadJavaInt(br);
				int actionType = Platform.ReadJavaInt(br);
				string charName = Platform.ReadJavaString(br);
				int number = Platform.ReadJavaInt(br);
				Coord coord = new Coord(Platform.ReadJavaInt(br), Platform.ReadJavaInt(br));
				Coord coord2 = new Coord(Platform.ReadJavaInt(br), Platform.ReadJavaInt(br));
				int noOfRows = Platform.ReadJavaInt(br);
				string[,] conversation = noOfRows == 0 ? GameEvent.IGNORE_DATA_ARRAY : new string[noOfRows, 2];
				for (int r = 0; r < noOfRows; r++) {
					conversation[r, 0] = Platform.ReadJavaString(br);
					conversation[r, 1] = Platform.ReadJavaString(br);
				}
				events.Add(new GameEvent(eventType, actionType, charName, number, coord, coord2, conversation));
			}
			n = Platform.ReadJavaInt(br);
			for (int i = 0; i < n; i++) {
				rewards.Add(Platform.ReadJavaInt(br), Platform.ReadJavaInt(br), Platform.ReadJavaInt(br), Platform.ReadJavaString(br));
			}
			mReg.tileGrid = mReg.factory.CreateTileGrid(mReg, scenId, tiles);
		}
		return mReg.tileGrid;
	}

	public string GetCampaignId() {
		return campaignId;
	}

	public CampaignRecord GetCampaignRecord() {
		return mReg.cmps.GetCampaignRecord(campaignId);
	}

	public ScenarioRecord GetScenarioRecord() {
		FlexList all = GetCampaignRecord().GetScenarioRecords();
		for (int i = 0; i < all.Count; i++) {
			if (((ScenarioRecord)all[i]).id == scenId) {
				return (ScenarioRecord)all[i];
			}
		}
		return null;
	}

	public ScenarioStats GetCurrentScenarioStats() {
		return currentScenarioStats;
	}

	public int GetScenId() {
		return scenId;
	}

	public void SetScenId(int id) {
		scenId = id;
	}

	public int GetTurnNo() {
		return turnNo;
	}

	public void SetTurnNo(int n) {
		turnNo = n;
	}

	public int GetScenarioState() {
		return scenarioState;
	}

	public void SetScenarioState(int s) {
		scenarioState = s;
	}

	public bool CanBeFinished() {
		return flagCanBeFinished;
	}

	public void SetCanBeFinished(bool f) {
		flagCanBeFinished = f;
	}

	/// <summary>
	/// The level shown for scenarios of level 0: the army's average level.
	/// </summary>
	public int GetSpecialSpawnLvl() {
		return mReg.allyPool.GetAverageLvl();
	}

	/// <summary>
	/// Runs every event of the type that has not fired yet, once.
	/// </summary>
	public void ProcessEvents(int eventType) {
		for (int i = 0; i < events.Count; i++) {
			GameEvent evt = (GameEvent)events[i];
			if (evt.GetEventType() != eventType || evt.IsFired()) {
				continue;
			}
			evt.SetFired(true);
			switch (evt.GetActionType()) {
				case GameEvent.ACTION_ADD_HIRABLE_MERC:
					// the merc's name, its class id as number, its level and elite level as coord
					GetCampaignRecord().AddHirableMerc((byte)evt.GetNumber(), evt.GetCharName(), evt.GetCharName(), evt.GetCoord().GetX(), evt.GetCoord().GetY(), 0, false, false);
					flagNewMercenaryAvailable = true;
					break;
				case GameEvent.ACTION_TALK_AFTER_POSITION_REACHED:
				case GameEvent.ACTION_TALK:
					evt.SetFired(!mReg.game.panelTalk.IsBusy() && (evt.GetActionType() == GameEvent.ACTION_TALK || IsPositionReached(evt)));
					if (evt.IsFired()) {
						mReg.game.panelTalk.StartDialog(mReg, evt.GetDataArray());
					}
					break;
				case GameEvent.ACTION_SCEN_WON:
					EndScenario(evt, evt.GetCharName().Length == 0 ? mReg.charList.GetNoOfFactionMembers(Faction.ENEMY) == 0 : mReg.charList.GetCharByName(evt.GetCharName()) == null, Scenario.STATE_VICTORY);
					break;
				case GameEvent.ACTION_SCEN_WON_AFTER_POSITION_REACHED:
					EndScenario(evt, IsPositionReached(evt), Scenario.STATE_VICTORY);
					break;
				case GameEvent.ACTION_SCEN_LOSS_ALL_DEFEATED:
					EndScenario(evt, mReg.charList.GetNoOfAllies() == 0, Scenario.STATE_DEFEAT);
					break;
			}
		}
	}

	/// <summary>
	/// The unit named (any ally when no name is given) stands on the event's tile.
	/// </summary>
	private bool IsPositionReached(GameEvent evt) {
		Char chr = mReg.charList.Get(evt.GetCoord());
		return chr != null && (evt.GetCharName().Length == 0 ? chr.IsAlly() : chr.GetFirstName().Equals(evt.GetCharName()));
	}

	/// <summary>
	/// Won or lost once the condition holds; the event stays unfired until then.
	/// </summary>
	private void EndScenario(GameEvent evt, bool condition, int state) {
		evt.SetFired(condition && scenarioState == Scenario.STATE_NEUTRAL);
		if (evt.IsFired()) {
			scenarioState = state;
		}
	}
}
