/*
 * Runs the camp hub screen. It draws a tiled background and clickable panels that lead to the map,
 * the unit pool, the item merchant, the mercenary market, equipment and the team check, plus load,
 * save and main-menu icons and labels for the record, silver and play time. Show builds every
 * sprite and font once, on its first call, and refreshes their contents on every call through
 * InitEntries. Update polls mouse releases only while the game's ally-camp input flag is set and
 * no message is pending. It then hides this panel and hands control to another screen through the
 * game object in the registry.
 */
using UnityEngine;

public class PanelAllyCamp : MonoBehaviour
{
	
	private ScreenSprite background;

	private ScreenSprite spriteMap;
	private ScreenSprite spriteUnits; 
	private ScreenSprite spriteMenuBackground;
	private ScreenSprite spriteLoad;
	private ScreenSprite spriteSave;
	private ScreenSprite spriteMainMenu;
	private ScreenSprite spriteItemManager;
	private ScreenSprite spriteMercenaryMarket;
	private ScreenSprite spriteTeamCheck;
	private ScreenSprite spriteTeamCheckStatusIcon;
	private ScreenSprite spriteEquipItem;

	private ScreenSprite spriteNewMercenary;
	private ScreenSprite spriteNewAlly;

	private FontBasic fontVictories;
	private FontBasic fontDefeats;
	private FontBasic fontRetreats;
	private FontBasic fontSilver;
	private FontBasic fontPlayTime;
	private FontBasic fontTutorialHint;

	/// <summary>
	/// Callback passed to Show; ReturnResult invokes it after hiding the panel.
	/// </summary>
	private GUICallbackDelegate callInputHandler; 

	private SystemRegistry mReg;

	/// <summary>
	/// Set after the first Show so CreateEntries runs once; later Shows reuse the existing sprites
	/// and fonts instead of creating another set.
	/// </summary>
	private bool flagInitialized = false;

	/// <summary>
	/// Written by IsTeamWellPrepared and read by InitEntries to pick the team-check status icon
	/// frame.
	/// </summary>
	private bool flagSkillPointsDistributed = false;

	private bool flagOptimizedEquipment = false;

	/// <summary>
	/// Screen-space y positions of the three rows; the third row holds the strip behind the save,
	/// load and menu icons.
	/// </summary>
	const float ROW_1 = 0.13f;
	const float ROW_2 = 0.44f;
	const float ROW_3 = 0.75f;
	
	/// <summary>
	/// Left and right column x positions; middle-column sprites are centred with GetCenterX
	/// instead.
	/// </summary>
	const float COL_1 = 0.11f;
	const float COL_3 = 0.668f;
	
	const float LOCAL_SCALE = 1.0f;
	
	protected MouseController mouseController = new MouseController();

	/// <summary>
	/// Last displayed play time in whole minutes; starting at -1 makes the first UpdatePlayTimer
	/// call always write the label.
	/// </summary>
	private long oldTime = -1; 

	public void Show (SystemRegistry reg, GUICallbackDelegate callbackFunction) {

		mReg = reg; 

		// Re-enables click handling in Update after another screen or a cancelled confirmation had
		// cleared it.
		mReg.game.isAllyCampInputActive = true; 

		mReg.game.scrollListCamera.SetActive(false); 
		
		if (flagInitialized == false) {
			CreateEntries(); 
			flagInitialized = true; 
		}
		
		// Runs on every Show so that counters, badges and the status icon reflect changes made
		// while other screens were open.
		InitEntries(); 		
		
		this.gameObject.SetActive(true);
		
		mouseController.Reset();
		
		callInputHandler = callbackFunction; 

		System.GC.Collect(); 
	}
	
	private void CreateEntries () {
		
		background = mReg.factory.CreateScreenSpriteTiled(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), "bg_tile_non_fight.png", 7, 5);
		background.transform.parent = this.gameObject.transform;
		background.SetPosition(-0.005f, 0, 0);
		background.name = "Background"; 

		fontVictories = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 0.9f);
		fontVictories.transform.parent = this.gameObject.transform;
		fontVictories.SetColorMaterial(GameConfiguration.COLOR_TEXT); 

		fontDefeats = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 0.9f);
		fontDefeats.transform.parent = this.gameObject.transform;
		fontDefeats.SetColorMaterial(GameConfiguration.COLOR_TEXT); 

		fontRetreats = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 0.9f);
		fontRetreats.transform.parent = this.gameObject.transform;
		fontRetreats.SetColorMaterial(GameConfiguration.COLOR_TEXT); 

		fontSilver = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 0.9f);
		fontSilver.transform.parent = this.gameObject.transform;
		fontSilver.SetColorMaterial(GameConfiguration.COLOR_TEXT); 

		fontPlayTime = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 0.8f);
		fontPlayTime.transform.parent = this.gameObject.transform;
		fontPlayTime.SetColorMaterial(GameConfiguration.COLOR_HUD); 

		fontTutorialHint = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 0.75f);
		fontTutorialHint.transform.parent = this.gameObject.transform;
		fontTutorialHint.SetColorMaterial(GameConfiguration.COLOR_HUD); 

		// Each panel sprite uses the same sheet, and the frame index passed to SetFrameSequence
		// selects which panel image it shows.
		spriteMap = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 3, 2, "panel_camp.png", 1.0f);
		spriteMap.transform.parent = this.gameObject.transform;
		spriteMap.SetFrameSequence(new int[] { 1 } );
		spriteMap.SetPosition(spriteMap.GetCenterX(), ROW_1, -1.0f);

		spriteUnits = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 3, 2, "panel_camp.png", 1.0f);
		spriteUnits.transform.parent = this.gameObject.transform;
		spriteUnits.SetFrameSequence(new int[] {  0 } );
		spriteUnits.SetPosition(spriteUnits.GetCenterX(), ROW_2, -1.0f);

		spriteEquipItem = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 3, 2, "panel_camp.png", 1.0f);
		spriteEquipItem.transform.parent = this.gameObject.transform;
		spriteEquipItem.SetFrameSequence(new int[] { 4 } );
		spriteEquipItem.SetPosition(COL_3, ROW_2, -1.0f);

		spriteTeamCheck = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 3, 2, "panel_camp.png", 1.0f);
		spriteTeamCheck.transform.parent = this.gameObject.transform;
		spriteTeamCheck.SetFrameSequence(new int[] { 5 } ); 
		spriteTeamCheck.SetPosition(COL_3, ROW_1, -1.0f);

		// Overlays the team-check panel, shifted right, at a z between the panels (-1) and the
		// badges (-2); InitEntries replaces its frame.
		spriteTeamCheckStatusIcon = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 4, 1, "question_mark.png", 1.0f);
		spriteTeamCheckStatusIcon.transform.parent = this.gameObject.transform;
		spriteTeamCheckStatusIcon.SetFrameSequence(new int[] { 0 } ); 
		spriteTeamCheckStatusIcon.SetPosition(COL_3 + 0.125f, ROW_1, -1.5f);
		
		spriteItemManager = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 3, 2, "panel_camp.png", 1.0f);
		spriteItemManager.transform.parent = this.gameObject.transform;
		spriteItemManager.SetFrameSequence(new int[] { 2 } );
		spriteItemManager.SetPosition(COL_1, ROW_2, -1.0f);
		
		spriteMercenaryMarket = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 3, 2, "panel_camp.png", 1.0f);
		spriteMercenaryMarket.transform.parent = this.gameObject.transform;
		spriteMercenaryMarket.SetFrameSequence(new int[] { 3 } );
		spriteMercenaryMarket.SetPosition(COL_1, ROW_1, -1.0f);

		spriteNewMercenary = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 1, 1, "new.png", 1.0f);
		spriteNewMercenary.transform.parent = this.gameObject.transform;
		spriteNewMercenary.name = "New";
		// Centres the badge on the mercenary panel by adding half the size difference, e.g. panel
		// width 0.2 and badge width 0.05 give x = 0.11 + 0.075 = 0.185.
		spriteNewMercenary.SetPosition(COL_1 + (spriteMercenaryMarket.GetWidthInScreenSpace() - spriteNewMercenary.GetWidthInScreenSpace()) / 2.0f, ROW_1 + (spriteMercenaryMarket.GetHeightInScreenSpace() - spriteNewMercenary.GetHeightInScreenSpace()) / 2.0f, -2f);

		spriteNewAlly = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 1, 1, "new.png", 1.0f);
		spriteNewAlly.transform.parent = this.gameObject.transform;
		spriteNewAlly.name = "New 2";
		// Same centring on the units panel, measured from that panel's own x rather than a column
		// constant.
		spriteNewAlly.SetPosition(spriteUnits.GetCenterX() + (spriteUnits.GetWidthInScreenSpace() - spriteNewAlly.GetWidthInScreenSpace()) / 2.0f, ROW_2 + (spriteUnits.GetHeightInScreenSpace() - spriteNewAlly.GetHeightInScreenSpace()) / 2.0f, -2f);
		
		spriteMenuBackground = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 1, 1, "panel_camp_menu_background.png", 1.0f);
		spriteMenuBackground.transform.parent = this.gameObject.transform;
		spriteMenuBackground.SetPosition(spriteMenuBackground.GetCenterX(), ROW_3, -0.8f);

		spriteSave = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 1, 1, "icon_save.png", 1.15f);
		spriteSave.transform.parent = this.gameObject.transform;
		spriteSave.SetPosition(spriteSave.GetCenterX(), 0.77f, -1f);
		
		spriteLoad = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 1, 1, "icon_load.png", 1.15f);
		spriteLoad.transform.parent = this.gameObject.transform;
		// Load and main-menu icons sit 0.12 left and right of the centred save icon, so spriteSave
		// must be positioned first.
		spriteLoad.SetPosition(spriteSave.GetX() - 0.12f, 0.77f, -1f);
		
		spriteMainMenu = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 1, 1, "icon_menu.png", 1.15f);
		spriteMainMenu.transform.parent = this.gameObject.transform;
		spriteMainMenu.SetPosition(spriteSave.GetX() + 0.12f, 0.77f, -1f);
	}
	
	private void InitEntries () {
		
		// Called only to refresh the two readiness flags read at the end of this method; the
		// return value is not needed here.
		IsTeamWellPrepared();
		
		// Badges appear only while the scenario id is 0, and clearing the flag makes each badge
		// show on one Show call only.
		if (mReg.sm.GetScenId() == 0 && mReg.sm.flagNewMercenaryAvailable) {
			spriteNewMercenary.SetActive(true);
			mReg.sm.flagNewMercenaryAvailable = false; 
		} else {
			spriteNewMercenary.SetActive(false); 
		}

		if (mReg.sm.GetScenId() == 0 && mReg.sm.flagNewAllyAvailable) {
			spriteNewAlly.SetActive(true);
			mReg.sm.flagNewAllyAvailable = false; 
		} else {
			spriteNewAlly.SetActive(false); 
		}

		fontVictories.SetText("Victories: " + mReg.sm.GetCampaignRecord().accomplishedScenarios);  
		fontVictories.SetPosition(0.015f, 0.025f, -1.0f); 

		fontDefeats.SetText("Defeats: " + mReg.noOfDefeats);  
		fontDefeats.SetPosition(0.015f, 0.93f, -1.0f); 

		fontRetreats.SetText("Retreats: " + mReg.noOfRetreats);  
		// Right-aligned: the text is set first so its width is current, then subtracted along with
		// a 0.015 margin from the right edge.
		fontRetreats.SetPosition(1.0f - fontRetreats.GetWidthInScreenSpace() - 0.015f, 0.93f, -1.0f); 

		fontSilver.SetText("Silver: " + Char.GetSilver());  
		fontSilver.SetPosition(1.0f - fontSilver.GetWidthInScreenSpace() - 0.015f, 0.025f, -1.0f); 

		// The hint is shown only in the campaign whose id is "Tut"; its text is still set and
		// positioned either way.
		if (mReg.sm.GetCampaignId().Equals("Tut")) {
			fontTutorialHint.SetActive(true); 
		} else {
			fontTutorialHint.SetActive(false); 
		}

		fontTutorialHint.SetText("Start the main campaign by using the Menu button below.");  
		fontTutorialHint.SetPosition(fontTutorialHint.GetCenterX(), 0.03f, -1.0f); 

		// Frame 2 when some unit still has focus points, 1 when points are spent but equipment is
		// not optimal, 0 when both checks pass.
		if (flagSkillPointsDistributed == false) {
			spriteTeamCheckStatusIcon.SetFrameSequence(new int[] { 2 } );
		} else {
			if (flagOptimizedEquipment == false) {
				spriteTeamCheckStatusIcon.SetFrameSequence(new int[] { 1 } );
			} else {
				spriteTeamCheckStatusIcon.SetFrameSequence(new int[] { 0 } );
			}
		}
	}
	
	/// <summary>
	/// Hides the camp and opens the optimize-army panel, which returns through
	/// CallbackOptimizeArmy.
	/// </summary>
	private void QuickTeamCheck () { // or optimize 
		
		this.gameObject.SetActive(false);

		mReg.game.panelOptimizeArmy.Show(mReg, CallbackOptimizeArmy);  
	}
	
	/// <summary>
	/// The argument is ignored; the panel reappears and InitEntries recomputes the status icon from
	/// the updated team before SuspendSave runs.
	/// </summary>
	public void CallbackOptimizeArmy (int dummy) {
		
		this.gameObject.SetActive(true);

		InitEntries(); 

		mReg.game.SuspendSave();
	}

	/// <summary>
	/// Both flags start true, and any unit with non-optimal equipment or unspent focus points
	/// clears the matching flag. The loop stops early once both are false. An empty pool leaves
	/// both true and returns true.
	/// </summary>
	private bool IsTeamWellPrepared () {
		
		flagSkillPointsDistributed = true;
		flagOptimizedEquipment = true;  
		
		FlexList mercs = mReg.allyPool;
		
		// i1 caches the pool size once, before the loop starts.
		for (int i1 = mercs.GetSize(), i2 = 0; i2 < i1; ++i2) {
			
			Char merc = mercs.GetChar(i2);
			
			if (mReg.items.IsOptimizedBestStats(merc) == false) {
				flagOptimizedEquipment = false;
			}
			
			if (merc.focus.GetPoints() > 0) {
				flagSkillPointsDistributed = false;
			}
			
			if (!flagOptimizedEquipment && !flagSkillPointsDistributed) {
				break;
			}
		}
		if (flagSkillPointsDistributed && flagOptimizedEquipment) {
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// A value of 1 opens the map, and the camp hides only if ShowMap succeeds; otherwise camp
	/// input is turned off. Any other value turns camp input back on.
	/// </summary>
	public void CallbackConfirmMapStart (int yesNo) {
		
		if (yesNo == 1) { 
			if (mReg.game.ShowMap()) {
				this.gameObject.SetActive(false);
			} else {
				mReg.game.isAllyCampInputActive = false; 
			}
		} else {
			mReg.game.isAllyCampInputActive = true; 
		}
	}
	
	void Update () {

		if (mReg.game.isAllyCampInputActive == false) {
			return; 
		}

		if (mReg.game.messageDisplayer.IsMessagePending()) {
			return; 
		}
		// The timer is updated only past these guards, so the label does not update while a
		// message is pending.
		UpdatePlayTimer(); 
		
		if (mouseController.IsButtonReleased()) {
			
			// The map starts only when the pool is within its maximum; a pool exactly at the limit
			// is allowed. Exceptions are caught, so the remaining hit tests still run.
			if (spriteMap.HitTest(Input.mousePosition)) {
				try {
					if (mReg.allyPool.GetSize() > mReg.allyPool.GetMaxSize()) {
						mReg.game.ShowMessageBox("Info", "Unit limit reached (" + mReg.allyPool.GetMaxSize() + "). Release some mercs first.");
					} else {
						CallbackConfirmMapStart(1); 
					}
					return;
				} catch ( System.Exception ) { }
			}

			// The checks run in sequence and each matching branch returns, so only the first hit
			// sprite is acted on per release.
			if (spriteUnits.HitTest(Input.mousePosition)) {
				try {
					this.gameObject.SetActive(false);
					mReg.game.ShowCharPoolFromAllyCamp();
					return;
				} catch ( System.Exception ) { }
			}	
			
			if (spriteMainMenu.HitTest(Input.mousePosition, 0.2f)) {
				
				this.gameObject.SetActive(false);
				
				// Fades before exiting to the main menu.
				mReg.fader.FadeIn();
				mReg.game.MenuActionExit();
				
				return;
			}

			if (spriteLoad.HitTest(Input.mousePosition, 0.2f)) {
				
				this.gameObject.SetActive(false);
				
				mReg.game.MenuActionLoad();
				
				return;
			}
			
			if (spriteSave.HitTest(Input.mousePosition, 0.2f)) {
				
				this.gameObject.SetActive(false);
				
				mReg.game.MenuActionSave();
				
				return;
			}
			
			if (spriteItemManager.HitTest(Input.mousePosition)) {
				
				this.gameObject.SetActive(false);
				
				// The pool is re-sorted with the current option before the merchant opens, so the
				// merchant sees that order.
				mReg.allyPool.ApplyCurrentSortAlgorithm(GameOptions.currentSortAlgorithm); 
				
				mReg.game.ShowItemMerchant();
				
				return;
			}
			
			if (spriteMercenaryMarket.HitTest(Input.mousePosition)) {
				
				this.gameObject.SetActive(false);
				
				mReg.game.ShowMercenaryMarket(false);

				return;
			}
			
			if (spriteEquipItem.HitTest(Input.mousePosition)) {
				
				this.gameObject.SetActive(false);
				
				mReg.game.ShowEquipItem(null); 
				
				return;
			}

			if (spriteTeamCheck.HitTest(Input.mousePosition)) {

				// Unlike the other branches, this one hides the panel inside QuickTeamCheck and
				// comes back through a callback.
				QuickTeamCheck(); 
				
				return;
			}
		}
	}
	
	private void UpdatePlayTimer () {
		
		// Adds stored campaign seconds to floored seconds since reload and converts the total to
		// minutes, e.g. 3600 + 125 = 3725 s gives 62 min, shown as "Play Time 1:02".
		long newTime = (mReg.gameTimeSecondsCampaign + (long)Mathf.Floor((float)System.DateTime.Now.Subtract(mReg.timestampAtReload).TotalSeconds)) / 60;
		
		// The label is rebuilt only when the minute changes, not on every frame.
		if (oldTime != newTime) {
			
			oldTime = newTime; 
			
			string timeDisplay = string.Format("Play Time {0:0}:{1:00}", (newTime / 60), (newTime % 60));
			
			fontPlayTime.SetText(timeDisplay); 

			// Re-centred after each change because the text width can change.
			fontPlayTime.SetPosition(fontPlayTime.GetCenterX(), 0.94f, -1.0f); 
		}
	}
	
	public void SetActive (bool flag) {
		this.gameObject.SetActive(flag); 
	}
	
	/// <summary>
	/// Hides the panel before handing the result to the callback from Show.
	/// </summary>
	private void ReturnResult (int result) {
		this.gameObject.SetActive(false);
		callInputHandler(result);
	}
}
