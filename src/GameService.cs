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

	public void StartScenario(string campaignId, int scenId, bool flag) {
		throw new NotImplementedException();
	}

	public int FinishScenario() {
		throw new NotImplementedException();
	}

	public bool IsSameGridPosTappedAgain() {
		throw new NotImplementedException();
	}

	public void CheckCursorSwitchRequired() {
		throw new NotImplementedException();
	}

	public void SetTextUsedSPM(string text) {
		throw new NotImplementedException();
	}

	public void ShowCharPool(int team) {
		throw new NotImplementedException();
	}

	public void SwitchOffBattlefield() {
		throw new NotImplementedException();
	}

	public void SwitchOnBattlefield() {
		throw new NotImplementedException();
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
		ShowCharacterPanels(chr, delegate(int result) {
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
		throw new NotImplementedException();
	}

	private void ShowLoadFromMainMenu() {
		throw new NotImplementedException();
	}

	public void MenuActionLoad() {
		throw new NotImplementedException();
	}

	public void MenuActionSave() {
		throw new NotImplementedException();
	}

	public void CallbackLoadGame(int fileId, int localCloudMode) {
		throw new NotImplementedException();
	}

	public void SuspendSave() {
		throw new NotImplementedException();
	}
}
