/*
 * Shows the campaign map with one animated marker per available scenario, each labelled with its
 * id and level, plus a Cancel button. Show loads the available scenarios, replaces the map sprite
 * only when the map name changes, and creates the Cancel button once. CreateOrDestroyMapObjects
 * then keeps the three parallel marker lists the same length as the scenario list, and
 * InitMapObjects places and labels them. In Update, a release over a marker returns that
 * scenario's id through the callback, and Cancel returns -1. When no scenarios remain outside
 * highscore modes, a yes/no dialog shows the campaign's final message.
 */
using UnityEngine;
using System;

// Show Callback
public class PanelScenarioSelection : MonoBehaviour {
	// Class Vars
	private GUICallbackDelegate callInputHandler;
	private SystemRegistry mReg;
	private ScreenSprite spriteMap;
	/// <summary>
	/// Holds the name of the map image now loaded; Show compares it with the campaign's map name to
	/// decide whether to rebuild the map sprite.
	/// </summary>
	private String currMapImageFile = String.Empty; // used to detect if the map must be updated
	private Button btnCancel;
	protected MouseController mouseController = new MouseController();
	/// <summary>
	/// scenarios, spriteList, scenIdList and lvlList are indexed in parallel: entry i of each list
	/// belongs to the same scenario.
	/// </summary>
	private FlexList scenarios;
	private FlexList spriteList = new FlexList();
	private FlexList scenIdList = new FlexList();
	private FlexList lvlList = new FlexList();
	private bool isTutorial;
	
	private static int[] FRAME_SEQ_MAIN_SCENE = new int[]{0, 1, 2, 1}; // main sequence, normally used
	private static int[] FRAME_SEQ_BONUS_SCENE = new int[]{3, 4, 5, 4}; // secondary sequence, used for bonus scenarios
	private static int[] FRAME_SEQ_REPEAT_SCENE = new int[]{6, 7, 8, 7, 6}; // alternative for REPEAT scenario
	
	// Here the function gets the application reference and the game object, which will call the gui menu, as parameters
	public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction) {
		this.mReg = reg;
		
		this.isTutorial = false;
		// The tutorial campaign gets a larger tap area around each marker in Update.
		if (mReg.sm.GetCampaignRecord().GetId().Equals("Tut")) this.isTutorial = true;
		
		scenarios = mReg.sm.GetCampaignRecord().GetScenariosAvailable(mReg.sm.GetCampaignRecord(), (mReg.game.IsHighscore() || mReg.game.IsHighscore2()));

		// Map and Outpost
		if (currMapImageFile.Equals(mReg.game.Cmp().mapName)==false) {
			if (spriteMap!=null) {
				spriteMap.Destroy();
			}
			currMapImageFile = mReg.game.Cmp().mapName;
			spriteMap = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), mReg.game.Cmp().mapName);
			spriteMap.transform.parent = this.gameObject.transform;
			spriteMap.SetPosition(0, 0, 0);
			spriteMap.name = "Map";
		}
		
		// Cancel Button
		if (btnCancel==null) {
			btnCancel = mReg.factory.CreateButton(mReg, false);
			btnCancel.transform.parent = this.gameObject.transform;
			btnCancel.SetStateBlackAndWhite();
			btnCancel.SetText("Cancel");
			btnCancel.SetPosition(GameConfiguration.BUTTON_RIGHT_X, GameConfiguration.BUTTON_RIGHT_Y, -1f);	
			btnCancel.name = "Button Cancel";
		}
		
		CreateOrDestroyMapObjects();
		InitMapObjects();
		gameObject.SetActive(true);
		mouseController.Reset();
		this.callInputHandler = callbackFunction;
		
		// The panel is already visible and the callback is stored at this point, so the dialog's
		// answer can be handled through CallbackCampaignEnd.
		if (scenarios.Count==0) {
			// campaign state changed
			// if the campaign does not provide infinite scenarios, show end message
			if (!mReg.game.IsHighscore() && !mReg.game.IsHighscore2()) {
				mReg.game.dlgYesNo.Show(mReg, "Campaign End", mReg.sm.GetCampaignRecord().finalMessage, CallbackCampaignEnd);
			}
			return;
		}
	}
	
	private void CallbackCampaignEnd(int choice) {
		// Choice 1 marks the campaign finished and then fetches the available scenarios again,
		// rebuilding the markers from the new list. Any other choice closes the panel with -1.
		if (choice==1) {
			mReg.sm.GetCampaignRecord().flagFinishedCampaign = true;
			scenarios = mReg.sm.GetCampaignRecord().GetScenariosAvailable(mReg.sm.GetCampaignRecord(), (mReg.game.IsHighscore() || mReg.game.IsHighscore2()));
			CreateOrDestroyMapObjects();
			InitMapObjects();
		}
		else {
			ReturnResult(-1);
		}
	}
	
	private void CreateOrDestroyMapObjects() {
		int currSize = spriteList.Count;
		int size = scenarios.Count;
		// Only creates objects for the missing indices. For example, with 3 existing markers and 5
		// scenarios, only indices 3 and 4 are created, and their positions are set later by
		// InitMapObjects.
		for (int i=currSize; i<size; i++) {			
			ScenarioRecord record = (ScenarioRecord)scenarios[i];
			ScreenSprite sp = mReg.factory.CreateMapMarker(mReg, mReg.game.orthoCamera.GetComponent<Camera>());
			sp.transform.parent = this.gameObject.transform;
			sp.SetFrameSequence(FRAME_SEQ_MAIN_SCENE);
			sp.SetFrameSequenceSpeed(0.3f);
			spriteList.Add(sp);
					
			if (record.type==ScenarioRecord.TYPE_BONUS_ONCE) sp.SetFrameSequence(FRAME_SEQ_BONUS_SCENE);
			if (record.type==ScenarioRecord.TYPE_BONUS_REPEAT) sp.SetFrameSequence(FRAME_SEQ_REPEAT_SCENE);
			
			FontBasic fontId = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera);
			fontId.transform.parent = this.gameObject.transform;
			fontId.scale = 0.85f;
			scenIdList.Add(fontId);

			FontBasic fontLvl = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera);
			fontLvl.transform.parent = this.gameObject.transform;
			fontLvl.scale = 0.75f;
			lvlList.Add(fontLvl);
		}
		
		// Extra objects are removed from the end backwards so that RemoveAt does not shift entries
		// still to be visited. For example, with 5 existing markers and 2 scenarios, indices 4, 3
		// and 2 are destroyed.
		for (int i=currSize-1; i>=size; i--) {
			((ScreenSprite)spriteList[i]).Destroy();
			spriteList.RemoveAt(i);
			((FontBasic)scenIdList[i]).Destroy();
			scenIdList.RemoveAt(i);
			((FontBasic)lvlList[i]).Destroy();
			lvlList.RemoveAt(i);
		}
	}
	
	private void InitMapObjects() {
		int size = scenarios.Count;
		for (int i=0; i<size; i++) {
			ScenarioRecord record = (ScenarioRecord)scenarios.Get(i);
			// Each marker gets its own depth: i=0 gives -0.01 and i=2 gives -0.03. Its labels sit
			// 0.0001 below that value.
			float z = -(i+1)*0.01f;
			ScreenSprite sp = (ScreenSprite)spriteList[i];
			// Divides the map coordinate by the game screen size to get screen space, then
			// subtracts half the sprite size so the marker is centered on the coordinate.
			sp.SetPosition((record.mapCoord.GetX() / mReg.screenWidthGame - sp.GetWidthInScreenSpace() / 2f), (record.mapCoord.GetY() / mReg.screenHeightGame - sp.GetHeightInScreenSpace() / 2), z);
			sp.transform.parent = this.gameObject.transform;
			sp.SetFrameSequence(FRAME_SEQ_MAIN_SCENE);
			sp.SetFrameSequenceSpeed(0.3f);
			// In the tutorial, every marker keeps the main animation, whatever its scenario type.
			if (!mReg.sm.GetCampaignId().Equals("Tut")) {
				if (record.type==ScenarioRecord.TYPE_BONUS_ONCE) sp.SetFrameSequence(FRAME_SEQ_BONUS_SCENE);
				if (record.type==ScenarioRecord.TYPE_BONUS_REPEAT) sp.SetFrameSequence(FRAME_SEQ_REPEAT_SCENE);				
			}
			FontBasic fontId = (FontBasic)scenIdList[i];
			if (record.id==190) {
				fontId.SetText(DirtyHack.MapScenarioId(record.id));
			}
			else {
				fontId.SetText(record.id + String.Empty);
			}
			fontId.SetPosition(sp.GetX() + (sp.GetWidthInScreenSpace() - fontId.GetWidthInScreenSpace())/2, sp.GetY() + 0.026f, z-0.0001f);
			
			FontBasic fontLvl = (FontBasic)lvlList[i];
			String lvl = "Lv." + record.level;
			// A scenario level of 0 shows the special spawn level from the scenario manager.
			if (record.level==0) {
				lvl = "Lv." + mReg.sm.GetSpecialSpawnLvl();
			}
			fontLvl.SetText(lvl);
			fontLvl.SetPosition(sp.GetX() + (sp.GetWidthInScreenSpace() - fontLvl.GetWidthInScreenSpace())/2, sp.GetY() + 0.057f, z-0.0001f);
			fontLvl.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		}
	}

	private void Update() {	
		// If button is released
		if (mouseController.IsButtonReleased()) {			
	        // Cancel button is pressed; hide menu and send CANCELED a reult
			if (btnCancel.HitTest(Input.mousePosition)) {
				ReturnResult(-1);
				return;
			}
			
			int size = spriteList.Count;
			// Markers are checked from last to first, so where markers overlap the one with the
			// higher index is chosen.
			for (int i=size-1; i>=0; i--) {
				ScreenSprite sp = (ScreenSprite)spriteList[i];
				if (isTutorial) {
					if (sp.HitTestAroundCenter(Input.mousePosition, 0.120f, 0.120f)) {
						ScenarioRecord record = (ScenarioRecord)scenarios[i];					
						ReturnResult(record.id);
						return;
					}					
				}
				else {
					if (sp.HitTest(Input.mousePosition, 0.07f)) {			
						ScenarioRecord record = (ScenarioRecord)scenarios[i];					
						ReturnResult(record.id);
						return;
					}					
				}
			}
		}
	}
		
	// hides menu and sends callback with result to game object, which initiated the menu call
	private void ReturnResult(int result) {
		gameObject.SetActive(false);
		callInputHandler(result);
	}
}
