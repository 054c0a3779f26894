using UnityEngine;
using System;

/// <summary>
/// The game's flow between its screens: main menu, options, campaign, ally camp, battlefield and
/// the panels and dialogs on top of them, with the input flags that say which part takes input.
/// </summary>
public class GameService {
	private SystemRegistry mReg;

	// panels and cameras of the scene
	public FontHP textUsedSPM;
	public Camera orthoCamera;
	public ScrollListCamera scrollListCamera;
	public PanelHud panelHud;
	public PanelTalk panelTalk;
	public PanelAllyCamp panelAllyCamp;
	public PanelAction actionPanel;
	public PanelCharPool panelCharPool;
	public PanelItemManager panelItemManager;
	public PanelMissionDescription panelMissionDescription;
	public PanelMissionResult panelMissionResult;
	public PanelMissionStatistics panelMissionStatistics;
	public PanelCampaign panelCampaign;
	public PanelOptions panelOptions;
	public PanelCharacterStats panelCharacterStats;
	public PanelCharacterInv panelCharacterInv;
	public PanelCharacterStatistics panelCharacterStatistics;
	public PanelItemEquipping panelItemEquipping;
	public PanelItemAssignment panelItemAssignment;
	public PanelMercenaryMarket panelMercenaryMarket;
	public PanelOptimizeArmy panelOptimizeArmy;
	public DlgYesNo dlgYesNo;
	public DlgMessage dlgMessage;
	public PanelLoadSave panelLoadSave;
	public MessageDisplayer messageDisplayer;
	public PanelMainMenu mainMenu;
	public ScreenSprite gameLogo;
	public PanelScenarioSelection panelScenarioSelection;
	public FontBasic gameVersion;
	public ScreenSprite[] starTwinkle;

	// which part of the screen takes input
	public bool isBattlefieldInputActive;
	public bool isScrollListInputActive;
	public bool isCharPanelInputActive;
	public bool isHudInputActive;
	public bool isAllyCampInputActive;
	public bool flagMainUpdateBlocked;
	public bool flagCharPoolBlock;

	// busy state, set by GameController every frame
	public bool isBusy;
	public bool isCharBusy;

	public Coord previouslyTappedGridPos = new Coord(0, 0);

	private bool flagFullVersion;
	private bool flagHighscore;
	private bool flagHighscore2;
	private bool flagUserTurn = true;
	private bool flagHurryUp;

	public GameService(SystemRegistry reg, FontHP textUsedSPM, Camera orthoCamera, ScrollListCamera scrollListCamera,
		PanelHud panelHud, PanelTalk panelTalk, PanelAllyCamp panelAllyCamp,
		PanelAction actionPanel, PanelCharPool panelCharPool, PanelItemManager panelItemManager, PanelMissionDescription panelMissionDescription, PanelMissionResult panelMissionResult, PanelMissionStatistics panelMissionStatistics,
		PanelCampaign panelCampaign, PanelOptions panelOptions, PanelCharacterStats panelCharacterStats, PanelCharacterInv panelCharacterInv, PanelCharacterStatistics panelCharacterStatistics, PanelItemEquipping panelItemEquipping,
		PanelItemAssignment panelItemAssignment, PanelMercenaryMarket panelMercenaryMarket, PanelOptimizeArmy panelOptimizeArmy, DlgYesNo dlgYesNo, DlgMessage dlgMessage, PanelLoadSave panelLoadSave, MessageDisplayer messageDisplayer,
		PanelMainMenu mainMenu, ScreenSprite gameLogo, PanelScenarioSelection panelScenarioSelection, FontBasic gameVersion, ScreenSprite[] starTwinkle) {
		this.mReg = reg;
		this.textUsedSPM = textUsedSPM;
		this.orthoCamera = orthoCamera;
		this.scrollListCamera = scrollListCamera;
		this.panelHud = panelHud;
		this.panelTalk = panelTalk;
		this.panelAllyCamp = panelAllyCamp;
		this.actionPanel = actionPanel;
		this.panelCharPool = panelCharPool;
		this.panelItemManager = panelItemManager;
		this.panelMissionDescription = panelMissionDescription;
		this.panelMissionResult = panelMissionResult;
		this.panelMissionStatistics = panelMissionStatistics;
		this.panelCampaign = panelCampaign;
		this.panelOptions = panelOptions;
		this.panelCharacterStats = panelCharacterStats;
		this.panelCharacterInv = panelCharacterInv;
		this.panelCharacterStatistics = panelCharacterStatistics;
		this.panelItemEquipping = panelItemEquipping;
		this.panelItemAssignment = panelItemAssignment;
		this.panelMercenaryMarket = panelMercenaryMarket;
		this.panelOptimizeArmy = panelOptimizeArmy;
		this.dlgYesNo = dlgYesNo;
		this.dlgMessage = dlgMessage;
		this.panelLoadSave = panelLoadSave;
		this.messageDisplayer = messageDisplayer;
		this.mainMenu = mainMenu;
		this.gameLogo = gameLogo;
		this.panelScenarioSelection = panelScenarioSelection;
		this.gameVersion = gameVersion;
		this.starTwinkle = starTwinkle;
	}

	//----------------------------------------
	// main menu
	//----------------------------------------
	public void SetFullVersionTag(bool flag) {
		flagFullVersion = flag;
		gameVersion.Init(mReg, orthoCamera);
		gameVersion.SetColorMaterial(GameConfiguration.COLOR_GREY);
		gameVersion.SetText("v" + GameConfiguration.GAME_VERSION + (flagFullVersion ? " Full Version" : " Free Version"), 0f, 0f);
		gameVersion.SetPosition(1f - gameVersion.GetWidthInScreenSpace() - 0.015f, 0.95f, -1f);
	}

	/// <summary>
	/// Scatters the star sprites over the upper part of the logo; each twinkles through its frames.
	/// </summary>
	public void CreateStarTwinkles() {
		for (int i = 0; i < starTwinkle.Length; i++) {
			starTwinkle[i].Init(mReg, orthoCamera);
			starTwinkle[i].SetPosition(Randomizer.getInt(5, 90) / 100f, Randomizer.getInt(2, 20) / 100f, 0.5f);
			starTwinkle[i].SetFrameSequence(new int[] { 0, 1, 2, 1 });
			starTwinkle[i].SetFrameSequenceSpeed(0.1f + i * 0.05f);
		}
	}

	private void SetMainMenuDecorationActive(bool flag) {
		gameLogo.SetActive(flag);
		gameVersion.SetActive(flag);
		for (int i = 0; i < starTwinkle.Length; i++) {
			starTwinkle[i].SetActive(flag);
		}
	}

	/// <summary>
	/// Once the main menu is up the first start is over: the cloud default chosen for it is kept.
	/// </summary>
	public void DisplayMainMenu() {
		GameOptions.flagFirstGameStart = false;
		flagHighscore = false;
		flagHighscore2 = false;
		SetMainMenuDecorationActive(true);
		mainMenu.Show(mReg, CallbackMainMenu);
	}

	private void CallbackMainMenu(int result) {
		SetMainMenuDecorationActive(false);
		switch (mainMenu.GetItem(result)) {
			case PanelMainMenu.ITEM_CONTINUE:
				ContinueSuspendedGame();
				break;
			case PanelMainMenu.ITEM_NEW_CAMPAIGN:
				panelCampaign.Show(mReg, CallbackCampaignChosen);
				break;
			case PanelMainMenu.ITEM_LOAD:
				ShowLoadFromMainMenu();
				break;
			case PanelMainMenu.ITEM_HIGHSCORE:
				flagHighscore = true;
				panelCampaign.Show(mReg, CallbackCampaignChosen);
				break;
			case PanelMainMenu.ITEM_HIGHSCORE_2:
				flagHighscore2 = true;
				panelCampaign.Show(mReg, CallbackCampaignChosen);
				break;
			case PanelMainMenu.ITEM_OPTIONS:
				panelOptions.Show(mReg, CallbackOptions);
				break;
		}
	}

	private void CallbackOptions(int result) {
		GameOptions.Save(mReg);
		DisplayMainMenu();
	}

	public bool IsHighscore() {
		return flagHighscore;
	}

	public bool IsHighscore2() {
		return flagHighscore2;
	}

	//----------------------------------------
	// dialogs
	//----------------------------------------
	public void ShowMessageBox(string header, string message) {
		dlgMessage.Show(mReg, header, message);
	}

	//----------------------------------------
	// campaign
	//----------------------------------------
	public CampaignRecord Cmp() {
		return mReg.sm.GetCampaignRecord();
	}

	private void CallbackCampaignChosen(int result) {
		// the index counts the campaigns PanelCampaign lists: in highscore modes only "Tut"
		FlexList campaigns = mReg.cmps.GetCampaigns();
		for (int i = 0; i < campaigns.Count; i++) {
			CampaignRecord record = (CampaignRecord)campaigns[i];
			if ((IsHighscore() || IsHighscore2()) && !record.GetId().Equals("Tut")) {
				continue;
			}
			if (result-- == 0) {
				StartNewCampaign(record.GetId());
				return;
			}
		}
	}

	private const int STARTING_SILVER = 1000;

	/// <summary>
	/// Resets the campaign's progress, takes the camp's (scenario 0's) units as the starting army
	/// and its events' hirable mercs, starts the clocks and shows the ally camp.
	/// </summary>
	public void StartNewCampaign(string campaignId) {
		CampaignRecord record = mReg.cmps.GetCampaignRecord(campaignId);
		record.ResetScenarioAccomplished();
		record.accomplishedScenarios = 0;
		record.flagFinishedCampaign = false;
		record.ResetHirableMercs();
		record.ResetCharAssignments();
		mReg.noOfDefeats = 0;
		mReg.noOfRetreats = 0;
		mReg.rating = 0;
		mReg.minDifficultyUsed = GameOptions.DIFFICULTY_5;
		Char.SetSilver(STARTING_SILVER);
		mReg.items.GetInventory().Clear();
		mReg.sm.CreateScenario(campaignId, 0, false);
		mReg.allyPool.Clear();
		foreach (ManagerScenario.UnitRecord u in mReg.sm.units) {
			mReg.allyPool.Add(CharFactory.Create(mReg, true, u.classId, u.lvl, u.firstName, u.displayName, u.x, u.y, u.faction, u.keyChar, u.eliteLvl, false, true, u.lvl));
		}
		mReg.sm.flagNewAllyAvailable = true;
		mReg.sm.ProcessEvents(GameEvent.EVT_NEW_SCENARIO);
		mReg.gameTimeSecondsCampaign = 0;
		mReg.gameTimeSecondsScenario = 0;
		mReg.timestampAtReload = DateTime.Now;
		mReg.timestampAtScenarioStart = mReg.timestampAtReload;
		SetMainMenuDecorationActive(false);
		ShowAllyCamp();
	}

	public void ShowAllyCamp() {
		mReg.mgrSound.FadeToDialogMusic();
		panelAllyCamp.Show(mReg, CallbackBackToAllyCamp);
		SuspendSave();
	}

	/// <summary>
	/// The panels opened from the camp return to it.
	/// </summary>
	private void CallbackBackToAllyCamp(int result) {
		ShowAllyCamp();
	}

	public void MenuActionExit() {
		panelAllyCamp.SetActive(false);
		DisplayMainMenu();
	}

	public bool ShowMap() {
		panelScenarioSelection.Show(mReg, CallbackScenarioChosen);
		return true;
	}

	private void CallbackScenarioChosen(int scenId) {
		if (scenId == -1) {
			ShowAllyCamp();
		} else {
			StartScenario(mReg.sm.GetCampaignId(), scenId, false);
		}
	}

	public void ShowCharPoolFromAllyCamp() {
		panelCharPool.Show(mReg, CallbackBackToAllyCamp, PanelCharPool.MODE_ALLY_CAMP);
	}

	public void ShowMercenaryMarket(bool flag) {
		panelMercenaryMarket.Show(mReg, CallbackBackToAllyCamp);
	}

	//----------------------------------------
	// battlefield
	//----------------------------------------
	public bool IsUserTurn() {
		return flagUserTurn;
	}

	public bool IsHurryUp() {
		return flagHurryUp;
	}

	public void SetUserTurn(bool flag) {
		flagUserTurn = flag;
	}

	public void SetHurryUp(bool flag) {
		flagHurryUp = flag;
	}

	/// <summary>
	/// Scenario 0 is the camp. Any other first writes the autosave (the camp as it is before the
	/// battle), reads the scenario file and shows the mission description; the battle starts when it
	/// is tapped away.
	/// </summary>
	public void StartScenario(string campaignId, int scenId, bool flag) {
		mReg.cmdQueue.Reset();
		flagUserTurn = true;
		flagHurryUp = false;
		if (scenId == GameConfiguration.DEF_SCENARIO_CAMP) {
			mReg.sm.CreateScenario(campaignId, scenId, false);
			ShowAllyCamp();
			return;
		}
		mReg.pm.Save(mReg, GameSavesList.MODE_LOCAL, GameSavesList.FILE_ID_AUTOSAVE, campaignId, mReg.sm.GetScenId(), mReg.sm.GetTurnNo(), mReg.tileGrid);
		mReg.sm.CreateScenario(campaignId, scenId, false);
		mReg.sm.collectedChests = new RewardList();
		mReg.sm.SetTurnNo(1);
		Faction.DeclareWarNeutralAlly(false);
		Faction.DeclareWarNeutralEnemy(false);
		ScenarioRecord record = mReg.sm.GetScenarioRecord();
		panelMissionDescription.Show(mReg, record.title, record.level == 0 ? mReg.sm.GetSpecialSpawnLvl() : record.level, mReg.sm.goal, CallbackMissionDescription);
	}

	/// <summary>
	/// Places the scenario's objects and units: the allies from the pool (up to the active limit)
	/// on the file's ally positions, or on the ally outposts when it has none; enemies and neutrals
	/// as the file has them. Then the battlefield, its music and the start events.
	/// </summary>
	private void CallbackMissionDescription(int result) {
		mReg.camera.Init(mReg.tileGrid);
		mReg.objList.Clear();
		foreach (Obj obj in mReg.sm.objects) {
			mReg.objList.Add(obj);
		}
		mReg.charList.Clear();
		CoordList spots = new CoordList();
		foreach (ManagerScenario.UnitRecord u in mReg.sm.units) {
			if (u.faction == Faction.ALLY) {
				spots.Add(u.x, u.y);
			} else {
				mReg.charList.Add(CharFactory.Create(mReg, true, u.classId, u.lvl, u.firstName, u.displayName, u.x, u.y, u.faction, u.keyChar, u.eliteLvl, false, true, u.lvl));
			}
		}
		if (spots.IsEmpty()) {
			spots = mReg.objList.GetCoords(Obj.TYPE_OUTPOST_ALLY);
		}
		FlexList pool = new FlexList();
		foreach (Char chr in mReg.allyPool) {
			if (chr.GetTurnsStillKnockedOut() <= 0 && pool.Count < spots.Count && pool.Count < mReg.allyPool.GetMaxActiveFactionMembers()) {
				pool.Add(chr);
			}
		}
		for (int i = 0; i < pool.Count; i++) {
			Char chr = pool.GetChar(i);
			mReg.allyPool.Remove(chr);
			chr.SetPoolCharacter(true);
			chr.SetFinishedTurn(false);
			chr.SetXY(spots.GetCoord(i).GetX(), spots.GetCoord(i).GetY());
			chr.statEmployed++;
			mReg.sm.GetCurrentScenarioStats().statEmployedAllies++;
			mReg.charList.Insert(i, chr);
		}
		mReg.cursor.SetXY(spots.IsEmpty() ? new Coord(1, 1) : spots.GetFirst());
		mReg.gameTimeSecondsScenario = 0;
		mReg.timestampAtScenarioStart = DateTime.Now;
		SwitchOnBattlefield();
		mReg.mgrSound.SetActiveBattleMusic(mReg.sm.GetScenId());
		mReg.mgrSound.PlayGameMusic();
		SaveAtUserTurnStart();
		mReg.sm.ProcessEvents(GameEvent.EVT_NEW_SCENARIO);
	}

	private void ClearBattlefield() {
		SwitchOffBattlefield();
		mReg.mat.RemoveRangeTilesMov();
		mReg.mat.RemoveRangeTilesSPMAttack();
		mReg.mat.RemoveAffectedAreaTiles();
		mReg.mat.RemoveSelectionTile();
		mReg.ce.SetActionChar(null);
		mReg.action.uiState = ManagerAction.UI_STATE_START;
		mReg.action.SetState(ManagerAction.ST_START);
		mReg.cmdQueue.Reset();
		flagUserTurn = true;
		flagHurryUp = false;
		panelHud.SetButtonMode(1);
		SetTextUsedSPM(string.Empty);
	}

	/// <summary>
	/// Ends the scenario: after a victory it counts as accomplished and its rewards and the chests
	/// collected are handed out. The allies go back to the pool, healed. Returns the next scenario:
	/// the camp.
	/// </summary>
	public int FinishScenario() {
		ClearBattlefield();
		if (mReg.sm.GetScenarioState() == Scenario.STATE_VICTORY) {
			Cmp().SetScenarioAccomplished(mReg.sm.GetScenId());
			Cmp().accomplishedScenarios++;
			for (int i = 0; i < mReg.sm.rewards.Count; i++) {
				ApplyReward(mReg.sm.rewards[i]);
			}
			for (int i = 0; i < mReg.sm.collectedChests.Count; i++) {
				ApplyReward(mReg.sm.collectedChests[i]);
			}
		}
		foreach (Char chr in mReg.charList) {
			if (chr.IsPoolCharacter()) {
				mReg.allyPool.Add(chr);
			}
		}
		mReg.charList.Clear();
		mReg.objList.Clear();
		mReg.buffList.Clear();
		foreach (Char chr in mReg.allyPool) {
			chr.SetPoolCharacter(false);
			chr.SetSummoned(false);
			chr.SetHidden(false);
			chr.RemoveCondition(Char.CONDITION_PROTECTED);
			chr.SetTurnsStillKnockedOut(0);
			chr.SetFinishedTurn(false);
			chr.SetHP(chr.GetMaxHP());
		}
		return GameConfiguration.DEF_SCENARIO_CAMP;
	}

	/// <summary>
	/// A companion joins the pool (a unit of the battlefield named in info, or a new one of the
	/// class); a mercenary becomes hirable (a survivor's only if the unit named in info is alive).
	/// </summary>
	private void ApplyReward(Reward r) {
		r.GetText(mReg);
		switch (r.type) {
			case Reward.TYPE_SILVER:
				Char.SetSilver(Char.GetSilver() + r.lvlAmount);
				break;
			case Reward.TYPE_ITEM:
				mReg.items.GetInventory().Add(mReg.items.GetItem((byte)r.subType, (byte)r.lvlAmount));
				break;
			case Reward.TYPE_COMPANION:
				Char chr = r.subType == CharClassIds.CLASS_ID_NONE ? mReg.charList.GetCharByName(r.info)
					: CharFactory.Create(mReg, true, (byte)r.subType, r.lvlAmount, r.info, r.info, 0, 0, Faction.ALLY, false, 0, false, true, r.lvlAmount);
				if (chr != null) {
					mReg.charList.Remove(chr);
					chr.SetFaction(Faction.ALLY);
					mReg.allyPool.Add(chr);
					mReg.sm.flagNewAllyAvailable = true;
				}
				break;
			case Reward.TYPE_MERCENARY_SURVIVOR:
			case Reward.TYPE_MERCENARY_ALWAYS:
				if (r.type == Reward.TYPE_MERCENARY_ALWAYS || mReg.charList.GetCharByName(r.info) != null) {
					Cmp().AddHirableMerc((byte)r.subType, r.info, r.info, r.lvlAmount, 0, 0, false, false);
					mReg.sm.flagNewMercenaryAvailable = true;
				}
				break;
		}
	}

	/// <summary>
	/// The result of a won or lost scenario, then its statistics; closing them lets GameController
	/// finish the scenario.
	/// </summary>
	public void ShowMissionResult() {
		SwitchOffBattlefield();
		SetTextUsedSPM(string.Empty);
		panelMissionResult.Show(mReg, CallbackMissionResult);
	}

	private void CallbackMissionResult(int result) {
		panelMissionStatistics.Show(mReg, CallbackMissionStatistics);
	}

	private void CallbackMissionStatistics(int result) {
		mReg.sm.SetCanBeFinished(true);
	}

	/// <summary>
	/// The HUD menu's retreat: back to the camp as the autosave has it, counted as a retreat.
	/// </summary>
	public void MenuActionRetreat() {
		dlgYesNo.Show(mReg, "Retreat", "Retreat to the camp? The battle is lost for now.", CallbackRetreat);
	}

	private void CallbackRetreat(int choice) {
		if (choice == DlgYesNo.YES) {
			ClearBattlefield();
			CallbackLoadGame(GameSavesList.FILE_ID_AUTOSAVE, GameSavesList.MODE_LOCAL);
			mReg.noOfRetreats++;
			ShowAllyCamp();
		}
	}

	public void MenuActionOptions() {
		SwitchOffBattlefield();
		panelOptions.Show(mReg, CallbackBattlefieldOptions);
	}

	private void CallbackBattlefieldOptions(int result) {
		GameOptions.Save(mReg);
		SwitchOnBattlefield();
	}

	public bool IsSameGridPosTappedAgain() {
		return previouslyTappedGridPos.Equals(mReg.cursor.GetXY());
	}

	/// <summary>
	/// The cursor shows what a tap would do: use a skill, attack the unit under it, or nothing.
	/// </summary>
	public void CheckCursorSwitchRequired() {
		if (mReg.cursor.IsWalking()) {
			return;
		}
		Char chr = mReg.ce.GetActionChar();
		if (chr != null && mReg.action.uiState == ManagerAction.UI_STATE_SKILL_USAGE) {
			mReg.cursor.SetCursorSPM();
		} else if (chr != null && mReg.action.uiState == ManagerAction.UI_STATE_SELECTED && mReg.mat.IsPositionAttackable(chr, mReg.cursor.GetXY())) {
			mReg.cursor.SetCursorAttack();
		} else {
			mReg.cursor.SetCursorNormal();
		}
	}

	public void SetTextUsedSPM(string text) {
		textUsedSPM.SetText(text);
		textUsedSPM.SetPosition(0.01f, 0.01f, -1f);
	}

	/// <summary>
	/// A tapped ally outpost offers the pool's units, up to the limit of active allies.
	/// </summary>
	public void ShowCharPool(int team) {
		if (mReg.charList.GetNoOfAllies() >= mReg.allyPool.GetMaxActiveFactionMembers()) {
			ShowMessageBox("Info", "Maximum of active allies reached (" + mReg.charList.GetNoOfAllies() + "/" + mReg.allyPool.GetMaxActiveFactionMembers() + ").");
			return;
		}
		SwitchOffBattlefield();
		panelCharPool.Show(mReg, CallbackCharPoolOutpost, PanelCharPool.MODE_OUTPOST);
	}

	/// <summary>
	/// The unit chosen stands on the outpost, selected; a cancel sends it back to the pool.
	/// </summary>
	private void CallbackCharPoolOutpost(int choice) {
		SwitchOnBattlefield();
		if (choice != -1) {
			Char chr = mReg.allyPool.GetCharByName(mReg.action.allyCallName);
			mReg.allyPool.Activate(chr, mReg.cursor.GetX(), mReg.cursor.GetY(), false);
			chr.SetActionInvokedFromPool(true);
			mReg.action.Execute(chr);
		}
	}

	public void SwitchOffBattlefield() {
		mReg.battlefield.SetActive(false);
		mReg.cursor.SetActive(false);
		panelHud.SetActive(false);
		actionPanel.SetActive(false);
		isBattlefieldInputActive = false;
		isHudInputActive = false;
	}

	public void SwitchOnBattlefield() {
		mReg.battlefield.SetActive(true);
		mReg.cursor.SetActive(true);
		panelHud.SetActive(true);
		isBattlefieldInputActive = true;
		isHudInputActive = true;
	}

	//----------------------------------------
	// items and army
	//----------------------------------------
	private Char charPanelChr;
	private GUICallbackDelegate charPanelCallback;

	public void ShowItemMerchant() {
		panelItemManager.Show(mReg, CallbackItemPanel);
	}

	public void ShowEquipItem(Char chr) {
		panelItemEquipping.Show(mReg, chr, CallbackItemPanel);
	}

	private void CallbackItemPanel(int result) {
		ShowAllyCamp();
	}

	/// <summary>
	/// The character panels of the unit under the cursor (a long tap on the battlefield).
	/// </summary>
	public void MenuActionCharacters() {
		Char chr = mReg.charList.Get(mReg.cursor.GetXY());
		if (chr == null) {
			return;
		}
		bool flagHud = isHudInputActive;
		isBattlefieldInputActive = false;
		isHudInputActive = false;
		panelHud.SetActive(false);
		ShowCharacterPanels(chr, delegate(int result) {
			panelHud.SetActive(true);
			isBattlefieldInputActive = true;
			isHudInputActive = flagHud;
		});
	}

	/// <summary>
	/// The stats panel of the unit first; its tabs switch panels, back calls the callback.
	/// </summary>
	public void ShowCharacterPanels(Char chr, GUICallbackDelegate callback) {
		charPanelChr = chr;
		charPanelCallback = callback;
		CallbackCharacterPanel(1);
	}

	private void CallbackCharacterPanel(int result) {
		if (result == 1) {
			panelCharacterStats.Show(mReg, charPanelChr, CallbackCharacterPanel);
		} else if (result == 2) {
			panelCharacterInv.Show(mReg, charPanelChr, CallbackCharacterPanel);
		} else if (result == 3) {
			panelCharacterStatistics.Show(mReg, charPanelChr, CallbackCharacterPanel);
		} else {
			charPanelCallback(result);
		}
	}

	//----------------------------------------
	// saves
	//----------------------------------------
	private void ContinueSuspendedGame() {
		CallbackLoadGame(GameSavesList.FILE_ID_SUSPENSION, GameSavesList.MODE_LOCAL);
	}

	private void ShowLoadFromMainMenu() {
		panelLoadSave.Show(mReg, PanelLoadSave.LOAD, r => DisplayMainMenu());
	}

	public void MenuActionLoad() {
		ShowLoadSave(PanelLoadSave.LOAD);
	}

	public void MenuActionSave() {
		ShowLoadSave(PanelLoadSave.SAVE);
	}

	/// <summary>
	/// Opened from the battlefield's HUD or the camp; cancel returns there.
	/// </summary>
	private void ShowLoadSave(int mode) {
		SwitchOffBattlefield();
		panelLoadSave.Show(mReg, mode, mReg.sm.GetScenId() != GameConfiguration.DEF_SCENARIO_CAMP ? (GUICallbackDelegate)(r => SwitchOnBattlefield()) : CallbackBackToAllyCamp);
	}

	/// <summary>
	/// Loads a save and shows the camp or the battlefield it holds; the scenario-start autosave
	/// (file 0) brings back the camp before the battle. An unreadable save leads to the main menu; an
	/// unreadable suspension save is marked corrupted, so "Continue" disappears.
	/// </summary>
	public void CallbackLoadGame(int fileId, int localCloudMode) {
		ClearBattlefield();
		if (mReg.pm.Load(localCloudMode, fileId) == null) {
			if (fileId == GameSavesList.FILE_ID_SUSPENSION) {
				mReg.gameSavesList.SetSuspensionFileCorrupted();
				mReg.gameSavesList.Save();
			} else {
				ShowMessageBox("Load Game", "The save could not be read.");
			}
			DisplayMainMenu();
			return;
		}
		if (mReg.sm.GetScenId() == GameConfiguration.DEF_SCENARIO_CAMP) {
			ShowAllyCamp();
			return;
		}
		SwitchOnBattlefield();
		mReg.mgrSound.SetActiveBattleMusic(mReg.sm.GetScenId());
		mReg.mgrSound.PlayGameMusic();
	}

	/// <summary>
	/// The game rests where the player could quit: the camp, a user turn's start, the team check.
	/// </summary>
	public void SuspendSave() {
		mReg.pm.Save(mReg, GameSavesList.MODE_LOCAL, GameSavesList.FILE_ID_SUSPENSION, mReg.sm.GetCampaignId(), mReg.sm.GetScenId(), mReg.sm.GetTurnNo(), mReg.tileGrid);
	}

	/// <summary>
	/// A user turn starts: the turn's autosave (listed only with Scum Loading on), then the suspension save.
	/// </summary>
	public void SaveAtUserTurnStart() {
		mReg.pm.Save(mReg, GameSavesList.MODE_LOCAL, GameSavesList.FILE_ID_AUTOSAVE_TURN, mReg.sm.GetCampaignId(), mReg.sm.GetScenId(), mReg.sm.GetTurnNo(), mReg.tileGrid);
		SuspendSave();
	}
}
