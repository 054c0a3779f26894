/*
 * Shows an options screen where each tap on a button steps one GameOptions setting to its next
 * value. Show builds the sprites and fonts once, then refreshes every label from GameOptions each
 * time it opens. Update tracks presses and releases: a press highlights the hit button, and a
 * release over a button calls ChangeOption. ChangeOption changes the setting, redraws the labels
 * with InitMenuItems and shows a help text for some options. A release over the settings sprite
 * closes the panel through ReturnResult and passes 0 to the callback.
 */
using UnityEngine;
using System;

/// Panel for Options menu
public class PanelOptions : MonoBehaviour {
	protected const String IMG_MENU_BUTTON = "btn_menu.png";

	// Class Vars
	protected ScreenSprite[] button;
	protected FontBasic[] text;
	/// <summary>
	/// Frame 1 of a button sprite is drawn while it is pressed; frame 0 is drawn otherwise.
	/// </summary>
	protected int[] FRAME_SEQUENCE_TOUCHED = { 1 };
	protected int[] FRAME_SEQUENCE_NOT_TOUCHED = { 0 };
	protected ScreenSprite spriteTipOfTheDay;
	protected FontBasic fontTipOfTheDay;
	protected ScreenSprite spriteSettings;
	/// <summary>
	/// Holds one label per option; its count sets how many buttons CreateMenuItems makes.
	/// </summary>
	protected FlexList textList = new FlexList();
	protected MouseController mouseController = new MouseController();
	protected GUICallbackDelegate callInputHandler;
	protected SystemRegistry mReg;
	protected bool flagInitialized;
	/// <summary>
	/// Layout base values for InitMenuItems; AddMenuItems sets them before any button is placed.
	/// </summary>
	protected float startPosY;
	protected float buttonDistanceY;
	/// <summary>
	/// Set by the first frame of a press so a held press is handled once, and cleared on the first
	/// frame after it ends.
	/// </summary>
	private bool flagBtnActive;
	/// <summary>
	/// Records that portraits were toggled, so ReturnResult resets the portraits of the other
	/// panels when the menu closes.
	/// </summary>
	private bool flagPortraitChanged;

	//---------Methods-------
	protected void AddMenuItems() {
		startPosY = -0.01f;
		buttonDistanceY = 0.14f;
		// Here sequence is important
		AddMenuItem("option 1");
		AddMenuItem("option 2");		
		AddMenuItem("option 3");
		AddMenuItem("option 4");
		AddMenuItem("option 5");
		AddMenuItem("option 6");
		AddMenuItem("option 7");
		AddMenuItem("option 8");
		AddMenuItem("option 9");
	}
	
	protected void AddMenuItem(String text) {
		textList.Add(text);
	}
	
	// Here the function gets the application reference and the game object, which will call the gui menu, as parameters
	public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction) {
		// The registry is stored before CreateMenuItems runs, because the factory and camera are
		// reached through mReg.
		mReg = reg;
		if (flagInitialized==false) {
			CreateMenuItems();
			flagInitialized=true;
		}
		// Runs on every Show so the labels match the current GameOptions values, even if they were
		// changed elsewhere.
		InitMenuItems();

		gameObject.SetActive(true);

		mouseController.Reset();
		this.callInputHandler = callbackFunction;
	}

	protected void CreateMenuItems() {
		AddMenuItems();
		// Nine with the list above, one button and one font per option.
		int buttonSize = textList.Count;

		// tip of the day
		spriteTipOfTheDay = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 1, 2, "bg_tip_of_the_day.png");
		spriteTipOfTheDay.SetFrameSequence(new int[]{1});
		spriteTipOfTheDay.transform.parent = this.gameObject.transform;
		fontTipOfTheDay = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 0.8f);
		fontTipOfTheDay.transform.parent = this.gameObject.transform;
		
		// settings button
		spriteSettings = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 2, 1, "img_options.png", 0.8f);
		spriteSettings.transform.parent = this.gameObject.transform;
		spriteSettings.SetPosition(0.875f, 0.690f, -1);
		spriteSettings.SetFrameSequence(FRAME_SEQUENCE_NOT_TOUCHED);

		// Buttons and texts are parallel arrays: the same index refers to the same option
		// everywhere.
		button = new ScreenSprite[buttonSize];
		text = new FontBasic[buttonSize];
		for (int i=0; i<buttonSize; i++) {
			button[i] = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 1, 2, IMG_MENU_BUTTON);
			text[i] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 1);

			button[i].name = "Button " + i;
			text[i].name = "Text " + i;
			text[i].Init(mReg, mReg.game.orthoCamera);
			text[i].SetText((String)textList[i]);
			
			button[i].transform.parent = this.gameObject.transform;
			text[i].transform.parent = this.gameObject.transform;
		}
	}
	
	// Inits all menu items
	private void InitMenuItems() {
		// The tip text starts empty each time the menu opens and is filled only by
		// ChangeDescription.
		fontTipOfTheDay.SetText(String.Empty);
		fontTipOfTheDay.SetPosition(0.17f, 0.903f, -2f);
		spriteTipOfTheDay.SetPosition(spriteTipOfTheDay.GetCenterX(), 0.856f, -1);
		
		// A volume of 0 shows "Off"; any other value is shown as a percentage, for example 30
		// gives "Music - 30%".
		text[0].SetText("Music - " + (GameOptions.musicVol==0 ? "Off" : GameOptions.musicVol + "%"));

		text[1].SetText("Sound - " + (GameOptions.flagSound ? "On" : "Off"));

		text[2].SetText("Difficulty - " + GameOptions.GetDifficulty(GameOptions.difficulty));

		String friendlyFire = "Off";
		if (GameOptions.flagFriendlyFire==1) friendlyFire = "Offense";
		else if (GameOptions.flagFriendlyFire==2) friendlyFire = "All skills";
		text[3].SetText("Friendly Fire - " + friendlyFire);
		
		// The cloud option is shown only on iPhone. Elsewhere its button is deactivated, and the
		// activeInHierarchy checks in Update then skip it.
		if (Application.platform==RuntimePlatform.IPhonePlayer) {
			String cloud = "Dropbox";
			if (GameOptions.cloudAfterRestart==1) cloud = "iCloud";
			text[4].SetText("Cloud - " + cloud);
			button[4].SetActive(true);
			text[4].SetActive(true);
		}
		else {
			button[4].SetActive(false);
			text[4].SetActive(false);
		}

		String portraits = "Off";
		if (GameOptions.flagPortraits!=0) portraits = "On";
		text[5].SetText("Portraits - " + portraits);

		String pinchZoom = null;
		// The float is truncated to int, so only whole values 1, 2, 4 and 5 get their own label; 3
		// and every other value show "3 Default".
		switch ((int)GameOptions.zoomSensitivity) {
			case 1: pinchZoom = "1 Slowest"; break;
			case 2: pinchZoom = "2 Slower"; break;
			case 4: pinchZoom = "4 Faster"; break;
			case 5: pinchZoom = "5 Fastest"; break;
			default: pinchZoom = "3 Default"; break;
		}
		text[6].SetText("Pinch Zoom - " + pinchZoom);
		
		String blockingBuddies = "Off";
		if (GameOptions.flagBlockingBuddies) blockingBuddies = "On";
		text[7].SetText("Blocking buddies - " + blockingBuddies);
		
		String scumLoading = "Off";
		if (GameOptions.flagScumLoading!=0) scumLoading = "On";
		text[8].SetText("Scum Loading - " + scumLoading);

		// align left
		int size = textList.Count;
		float posX = 0.07f;
		
		// Indices 0 to 4 fill the left column at x 0.07, and indices 5 to 8 fill a right column at
		// x 0.44 starting again from the top. For example, i=0 and i=5 both get posY -0.01 +
		// 0.14*1 = 0.13, and i=4 gets -0.01 + 0.14*5 = 0.69. The hidden cloud button keeps its
		// slot.
		for (int i=0; i<size; i++) {
			float posY;
			if (i>=5) {
				posX = 0.44f;
				posY = startPosY + buttonDistanceY*(i-5+1);
			}
			else {
				posY = startPosY + buttonDistanceY*(i+1);
			}
			button[i].SetPosition(posX, posY, 0);
			// Centers the label inside its button by adding half the width and height difference,
			// and sets it at z -0.5 so it is not drawn behind the button.
			text[i].SetPosition((posX + (button[i].GetWidthInScreenSpace() - text[i].GetWidthInScreenSpace()) / 2), posY + (button[i].GetHeightInScreenSpace() - text[i].GetHeightInScreenSpace()) / 2, -0.5f);
		}
	}

	// Called by Unity Engine
	private void Update() {
		// Only the first button found under the pointer is highlighted. The flag is set even when
		// nothing is hit, so the press is not checked again until it ends.
		if (mouseController.IsMouseClickActive() && !flagBtnActive) {
			flagBtnActive = true;
			for (int i=0; i<button.Length; i++) {
				if (button[i].gameObject.activeInHierarchy && button[i].HitTest(Input.mousePosition)) {
					button[i].SetFrameSequence(FRAME_SEQUENCE_TOUCHED);
					return;
				}
			}
			if (spriteSettings.HitTest(Input.mousePosition)) {
				spriteSettings.SetFrameSequence(FRAME_SEQUENCE_TOUCHED);
				return;
			}
		}
		
		// When the press ends, every button and the settings sprite return to the untouched frame,
		// whichever one was highlighted.
		if (flagBtnActive && !mouseController.IsMouseClickActive()) {
			flagBtnActive = false;
			for (int i=0; i<button.Length; i++) {
				button[i].SetFrameSequence(FRAME_SEQUENCE_NOT_TOUCHED);
			}
			spriteSettings.SetFrameSequence(FRAME_SEQUENCE_NOT_TOUCHED);
		}
		
		// If button is released
		if (mouseController.IsButtonReleased()) {
			int buttonSize = button.Length;
			for (int i=0; i<buttonSize; i++) {
				if (button[i].gameObject.activeInHierarchy && button[i].HitTest(Input.mousePosition)) {
					ChangeOption(i);
					return;
				}
			}
			if (spriteSettings.HitTest(Input.mousePosition)) {
				ReturnResult(0);
				return;
			}
		}
	}
	
	protected void ChangeOption(int index) {
		switch (index) {
		case 0: // Music volume
			// Volume goes up in steps of 10 and wraps from 100 to 0 (100 becomes 110, then 0),
			// which stops the music. Reaching 10 means it came from 0, so playback is started
			// again after setting the volume.
			GameOptions.musicVol += 10;
			if (GameOptions.musicVol>100) GameOptions.musicVol = 0;
			if (GameOptions.musicVol==0) {
				mReg.mgrSound.StopGameMusic();
			}
			else if (GameOptions.musicVol==10) {
				mReg.mgrSound.SetVolumeMusic(GameOptions.musicVol);
				mReg.mgrSound.PlayGameMusic();
			}
			else {
				mReg.mgrSound.SetVolumeMusic(GameOptions.musicVol);
			}
			break;
		case 1: // sound on/off
			GameOptions.flagSound = !GameOptions.flagSound;
			break;
		case 2: // difficulty
			// The difficulty cycles -2, -1, 0, 1, 2 and then back to -2.
			if (GameOptions.difficulty<2) GameOptions.difficulty += 1;
			else GameOptions.difficulty = -2;
			break;
		case 3: // Friendly fire
			GameOptions.flagFriendlyFire++;
			if (GameOptions.flagFriendlyFire>2) GameOptions.flagFriendlyFire = 0;
			break;
		case 4: // Cloud after Restart
			if (GameOptions.cloudAfterRestart==0) GameOptions.cloudAfterRestart = 1;
			else GameOptions.cloudAfterRestart = 0;
			break;
		case 5: // Portraits on/off
			if (GameOptions.flagPortraits==0) GameOptions.flagPortraits = 1; else GameOptions.flagPortraits = 0;
			flagPortraitChanged = true;
			break;
		case 6: // Zoom Sensitivity
			// Sensitivity steps 1 to 5 and wraps back to 1.
			if (GameOptions.zoomSensitivity<5f) GameOptions.zoomSensitivity += 1; else GameOptions.zoomSensitivity = 1f;
			break;
		case 7: // Blocking Buddies on/off
			GameOptions.flagBlockingBuddies = !GameOptions.flagBlockingBuddies;
			break;
		case 8:
			if (GameOptions.flagScumLoading==0) GameOptions.flagScumLoading = 1; else GameOptions.flagScumLoading = 0;
			break;
		}
		// Labels are rebuilt after each change so the button text shows the new value at once.
		InitMenuItems();
		ChangeDescription(index);
	}

	private void ChangeDescription(int index) {
		// Options 0, 1 and 7 have no description, so the empty string clears any earlier tip.
		String desc = String.Empty;
		if (index==3) {
			if (GameOptions.flagFriendlyFire==0) {
				desc = "Default setting: AoE attacks never damage own units. Supportive skills like 'Heal' cannot be used on opponents.";				
			}
			else if (GameOptions.flagFriendlyFire==1) {
				desc = "AoE attacks can damage own units. Supportive skills like 'Heal' cannot be used on opponents.";
			}
			else if (GameOptions.flagFriendlyFire==2) {
				desc = "AoE attacks can damage own units. Supportive skills like 'Heal' can be used on opponents.";
			}
		}
		if (index==2) {
			if (GameOptions.difficulty==-2) {
				desc = "Max enemies decreased by 2. Allies and friendly neutral units receive 40% less damage. Player units limited to 48.";
			}
			else if (GameOptions.difficulty==-1) {
				desc = "Max enemies decreased by 1. Allies and friendly neutral units receive 20% less damage. Player units limited to 48.";
			}
			else if (GameOptions.difficulty==0) {
				desc = "Default difficulty setting. Player units limited to 36.";
			}
			else if (GameOptions.difficulty==1) {
				desc = "Max enemies increased by 1. Enemy forces are larger, so it requires more kills to increase Injured%. Player units limited to 24.";
			}
			else if (GameOptions.difficulty==2) {
				desc = "Max enemies increased by 2. Enemy forces are larger, so it requires more kills to increase Injured%. Player units limited to 24.";
			}
		}
		if (index==4) {
			desc = "Changing the cloud becomes effective after restarting the game.";
		}
		if (index==5) {
			desc = "If switched off, battlefield sprites will be used as a portrait replacement.";
		}
		if (index==6) {
			desc = "Adapt the sensitivity of pinch to zoom for the battlefield. If zooming is too fast on your device, try the setting 'Slower' or 'Slowest'.";
		}
		if (index==8) {
			desc = "Makes an autosave available for resetting the current turn. Immediately available after activation; just load the topmost autosave.";
		}
		fontTipOfTheDay.SetText(desc, 0.69f, 0);
	}
	
	// hides menu and sends callback with result to game object, which initiated the menu call
	private void ReturnResult(int result) {
		// Each panel reset is wrapped on its own so that an exception in one reset does not stop
		// the others or keep the menu from closing.
		if (flagPortraitChanged) {
			flagPortraitChanged = false;
			try {
				mReg.game.panelCharacterStatistics.ResetPortraits();
			}
			catch { }
			try{
				mReg.game.panelCharacterInv.ResetPortraits();
			}
			catch { }
			try{
				mReg.game.panelCharacterStats.ResetPortraits();
			}
			catch { }
			try{
				mReg.game.panelTalk.ResetPortraits();
			}
			catch{ }
		}
		// The panel is hidden before the callback runs, so the receiver may show it again with
		// Show.
		gameObject.SetActive(false);
		callInputHandler(result);
	}
}
