/*
 * Creates in code the objects and wiring the game otherwise gets from its scene: helper objects
 * looked up by name, six cameras, the GameController with its fields, and every panel and dialog.
 * Panels and dialogs start inactive. The controller object stays inactive while its fields are
 * filled and is switched on only at the end of Build, so whatever it does on activation finds
 * every field already set. Program calls Build once, after setting the screen size, platform and
 * data path. The returned controller is what the console driver and the screen printer read.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene the game expects, as the Unity scene would hold it: the GameController with
/// its inspector fields, the cameras, every panel and dialog (inactive), and the named objects
/// GameController finds by name.
/// </summary>
public static class Scene {
	/// <summary>
	/// The size in pixels that the game lays itself out for; Program also gives it to Screen.
	/// </summary>
	public const int GAME_WIDTH = 1024;
	public const int GAME_HEIGHT = 768;

	/// <summary>
	/// The object starts inactive, so the screen printer skips it until something activates it.
	/// </summary>
	private static T Panel<T>(string name) where T : Component {
		GameObject go = new GameObject(name);
		T panel = go.AddComponent<T>();
		go.SetActive(false);
		return panel;
	}

	/// <summary>
	/// The new object is parented to the given component's object, so it goes inactive along with
	/// that parent.
	/// </summary>
	private static T Child<T>(Component parent, string name) where T : Component {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// A null parent makes a root object; cols and rows are stored on the sprite as given.
	/// </summary>
	private static ScreenSprite Sprite(Component parent, string name, string image, int cols, int rows) {
		ScreenSprite sprite = parent == null ? new GameObject(name).AddComponent<ScreenSprite>() : Child<ScreenSprite>(parent, name);
		sprite.imageName = image;
		sprite.cols = cols;
		sprite.rows = rows;
		return sprite;
	}

	/// <summary>
	/// rect is the viewport as a fraction of the screen, in the form Camera.rect takes.
	/// </summary>
	private static Camera NewCamera(string name, bool orthographic, Rect rect) {
		Camera cam = new GameObject(name).AddComponent<Camera>();
		cam.orthographic = orthographic;
		cam.rect = rect;
		return cam;
	}

	public static GameController Build() {
		// named objects GameController.InitOnce finds
		new GameObject("PrefabFactory").AddComponent<PrefabFactory>();
		new GameObject("ManagerSound").AddComponent<ManagerSound>();
		// A bare object; only its name is needed.
		new GameObject("Battlefield");

		// cameras
		Camera main = NewCamera("Main Camera", false, new Rect(0f, GameConfiguration.BATTLEFIELD_Y, GameConfiguration.BATTLEFIELD_WIDTH, 1f - GameConfiguration.BATTLEFIELD_Y));
		// Camera.main looks up this tag, and both CellPixel and the battlefield print rely on it.
		main.gameObject.tag = "MainCamera";
		main.gameObject.AddComponent<TileGridCamera>();
		Camera ortho = NewCamera("Ortho Camera", true, new Rect(0f, 0f, 1f, 1f));
		Camera message = NewCamera("Message Camera", true, new Rect(0f, 0f, 1f, 1f));
		// Gets the main camera's viewport, the battlefield strip taken from GameConfiguration.
		Camera objects = NewCamera("Objects Camera", false, main.rect);
		Camera zoom = NewCamera("Zoom Image Camera", true, new Rect(0f, 0f, 1f, 1f));
		// Its viewport leaves 12% of the height free at the bottom and at the top: y runs from
		// 0.12 to 0.88.
		Camera scroll = NewCamera("Scroll List Camera", true, new Rect(0f, 0.12f, 1f, 0.76f));
		// ScreenPrint checks for this component to hide list entries that are scrolled out of
		// view.
		ScrollListCamera scrollList = scroll.gameObject.AddComponent<ScrollListCamera>();

		GameObject controllerObject = new GameObject("GameController");
		// Kept inactive until every field below is set; it is activated at the end of Build.
		controllerObject.SetActive(false);
		GameController gc = controllerObject.AddComponent<GameController>();
		controllerObject.AddComponent<AndroidBackButton>();
		gc._sum = "0";
		gc._gameWidth = GAME_WIDTH;
		gc._gameHeight = GAME_HEIGHT;
		gc.orthoCamera = ortho;
		gc.messageCamera = message;
		gc.objectsCamera = objects;
		gc.zoomImageCamera = zoom;
		gc.scrollListCamera = scrollList;

		gc.gameLogo = Sprite(null, "Logo", "l0.png", 1, 1);
		// Five twinkle sprites, each set to 3 columns and 1 row.
		gc.starTwinkle = new ScreenSprite[5];
		for (int i = 0; i < gc.starTwinkle.Length; i++) {
			gc.starTwinkle[i] = Sprite(null, "Star " + i, "star_twinkle.png", 3, 1);
		}
		gc.gameVersion = new GameObject("Version").AddComponent<FontBasic>();
		gc.textUsedSPM = new GameObject("Text Used SPM").AddComponent<FontHP>();
		gc.fader = new GameObject("Camera Fade").AddComponent<CameraFade>();
		// Program may replace this client's baseUrl after Build returns.
		gc.boxitClient = new GameObject("BoxitClient").AddComponent<Boxit2.BoxitClient>();
		gc.messageDisplayer = new GameObject("Message Displayer").AddComponent<MessageDisplayer>();

		// panels
		gc.panelHud = Panel<PanelHud>("Panel Hud");
		gc.actionPanel = Panel<PanelAction>("Panel Action");
		gc.panelAllyCamp = Panel<PanelAllyCamp>("Panel Ally Camp");
		gc.mainMenu = Panel<PanelMainMenu>("Panel Main Menu");
		gc.panelScenarioSelection = Panel<PanelScenarioSelection>("Panel Scenario Selection");
		gc.panelCharPool = Panel<PanelCharPool>("Panel Char Pool");
		gc.panelItemManager = Panel<PanelItemManager>("Panel Item Manager");
		gc.panelMissionDescription = Panel<PanelMissionDescription>("Panel Mission Description");
		gc.panelMissionResult = Panel<PanelMissionResult>("Panel Mission Result");
		gc.panelMissionStatistics = Panel<PanelMissionStatistics>("Panel Mission Statistics");
		gc.panelCampaign = Panel<PanelCampaign>("Panel Campaign");
		gc.panelOptions = Panel<PanelOptions>("Panel Options");
		gc.panelCharacterStats = Panel<PanelCharacterStats>("Panel Character Stats");
		gc.panelCharacterInv = Panel<PanelCharacterInv>("Panel Character Inv");
		gc.panelCharacterStatistics = Panel<PanelCharacterStatistics>("Panel Character Statistics");
		gc.panelItemEquipping = Panel<PanelItemEquipping>("Panel Item Equipping");
		gc.panelItemAssignment = Panel<PanelItemAssignment>("Panel Item Assignment");
		gc.panelMercenaryMarket = Panel<PanelMercenaryMarket>("Panel Mercenary Market");
		gc.panelOptimizeArmy = Panel<PanelOptimizeArmy>("Panel Optimize Army");
		gc.panelLoadSave = Panel<PanelLoadSave>("Panel Load Save");
		gc.panelTalk = Panel<PanelTalk>("Panel Talk");
		// The talk panel's two text fields are its children, so they show and hide with it.
		gc.panelTalk.fontSpeakerText = Child<FontBasic>(gc.panelTalk, "Speaker Text");
		gc.panelTalk.fontSpeakerName = Child<FontBasic>(gc.panelTalk, "Speaker Name");

		// dialogs last, so that their input is handled after the panels beneath them
		gc.dlgYesNo = Panel<DlgYesNo>("Dlg Yes No");
		// The bars, buttons and both fonts are children of the dialog, so they appear and
		// disappear together with it.
		gc.dlgYesNo.bgTitleBar = Sprite(gc.dlgYesNo, "Title Bar", "dlg_title_bar.png", 1, 1);
		gc.dlgYesNo.bgBottomBar = Sprite(gc.dlgYesNo, "Bottom Bar", "dlg_bottom_bar.png", 1, 1);
		gc.dlgYesNo.btnYes = Sprite(gc.dlgYesNo, "Yes", "dlg_yes.png", 1, 1);
		gc.dlgYesNo.btnNo = Sprite(gc.dlgYesNo, "No", "dlg_no.png", 1, 1);
		gc.dlgYesNo.font = Child<FontBasic>(gc.dlgYesNo, "Text");
		gc.dlgYesNo.fontHeader = Child<FontBasic>(gc.dlgYesNo, "Header");
		gc.dlgMessage = Panel<DlgMessage>("Dlg Message");
		gc.dlgMessage.bgTitleBar = Sprite(gc.dlgMessage, "Title Bar", "dlg_title_bar.png", 1, 1);
		gc.dlgMessage.bgBottomBar = Sprite(gc.dlgMessage, "Bottom Bar", "dlg_bottom_bar.png", 1, 1);
		gc.dlgMessage.font = Child<FontBasic>(gc.dlgMessage, "Text");
		gc.dlgMessage.fontHeader = Child<FontBasic>(gc.dlgMessage, "Header");
		// Unlike the other dialogs, this one is built from standard UI components on a separate
		// canvas object, and their rects are in screen space measured from the top-left.
		DlgInputField input = new GameObject("Dlg Input Field").AddComponent<DlgInputField>();
		input.canvasObject = new GameObject("Input Canvas");
		// The canvas starts inactive, so none of the header, field or buttons print until it is
		// activated.
		input.canvasObject.SetActive(false);
		input.textHeader = Child<Text>(input.canvasObject.transform, "Header");
		input.textContent = Child<InputField>(input.canvasObject.transform, "Content");
		input.textHeader.rect = new Rect(0.2f, 0.3f, 0.6f, 0.05f);
		// The field sits just under the header: the header spans y 0.30 to 0.35, the field 0.36 to
		// 0.42.
		input.textContent.rect = new Rect(0.2f, 0.36f, 0.6f, 0.06f);
		UnityEngine.UI.Button ok = Child<UnityEngine.UI.Button>(input.canvasObject.transform, "OK");
		// OK spans x 0.30 to 0.45 and y 0.45 to 0.52, so "tap 0.375 0.485" hits its centre; Cancel
		// sits at x 0.55 to 0.70 on the same line.
		ok.rect = new Rect(0.3f, 0.45f, 0.15f, 0.07f);
		// The click handlers are set directly to the dialog's own methods.
		ok.onClick = input.OnClickOk;
		UnityEngine.UI.Button cancel = Child<UnityEngine.UI.Button>(input.canvasObject.transform, "Cancel");
		cancel.rect = new Rect(0.55f, 0.45f, 0.15f, 0.07f);
		cancel.onClick = input.OnClickCancel;

		// Switched on last, once all the fields above are set.
		controllerObject.SetActive(true);
		return gc;
	}
}
