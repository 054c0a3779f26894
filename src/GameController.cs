using UnityEngine;
using System; 

/// <summary>
/// Scene entry point: builds the SystemRegistry, loads options and saves, and drives input, the
/// scenario flow and the busy state every frame.
/// </summary>
public class GameController : MonoBehaviour {
	
	public string	_sum;
	public int 		_gameWidth;
	public int 		_gameHeight;
	public float    _scaleFactor = 1.0f;		// compensates for lower resolutions (i.e. ipad mini)
	public ScreenSprite gameLogo;
 	public FontHP	    textUsedSPM; // used to show "Spm Used"
	public Camera 	    orthoCamera;
	public Camera		messageCamera;
	public Camera		objectsCamera;
	public Camera 		zoomImageCamera;
	public ScrollListCamera     scrollListCamera;

	// main reference points
	private TileGridCamera 	tileGridCamera;
	private SystemRegistry  mReg;		
	
	// GUI panels
	public PanelHud                 panelHud;
	public PanelTalk                panelTalk;
	public PanelAllyCamp		    panelAllyCamp;
	public PanelMainMenu	        mainMenu;
	public PanelAction              actionPanel;
	public PanelScenarioSelection   panelScenarioSelection;
	public PanelCharPool            panelCharPool;
	public PanelItemManager         panelItemManager;
	public PanelMissionDescription  panelMissionDescription;
	public PanelMissionResult       panelMissionResult;
	public PanelMissionStatistics   panelMissionStatistics;
	public PanelCampaign            panelCampaign;
	public PanelOptions             panelOptions;
	public PanelCharacterStats      panelCharacterStats;
	public PanelCharacterInv        panelCharacterInv;
	public PanelCharacterStatistics panelCharacterStatistics;
	public PanelItemEquipping       panelItemEquipping;
	public PanelItemAssignment      panelItemAssignment;
	public PanelMercenaryMarket     panelMercenaryMarket;
	public PanelOptimizeArmy        panelOptimizeArmy; 
	public DlgYesNo                 dlgYesNo;
	public DlgMessage               dlgMessage;
	public PanelLoadSave            panelLoadSave;
	public MessageDisplayer	        messageDisplayer;
	public FontBasic                gameVersion;

	public ScreenSprite[]           starTwinkle;
	private bool isEffectBusy = false;
	
	private bool mouseClickStarted = false;
	private float timestampClickStarted = 0f;

	private Ray ray;
	private RaycastHit hit;
	
	// PERSIST
	public Boxit2.BoxitClient boxitClient;

	// FADE
	public CameraFade fader;

	public static bool flagMultiTouchActive = false;
	private bool flagInitFinished = false;
	private Touch t0;
	private Touch t1;

	private Vector2 prevTouch = new Vector2(0,0);
	private Vector2 currTouch = new Vector2(0,0);
	private float touchDelta;
	private float sensitivity = 1.5f;
	
	
	/// <summary>
	/// Adds the elapsed play time to both the campaign and scenario counters when the app is
	/// paused, and restarts both clocks on resume, so time spent in the background is never
	/// counted.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus) {
		if(mReg != null) {
		if (pauseStatus) {
			// Whole seconds only; any fraction is dropped because the timestamp is reset right
			// after.
			mReg.gameTimeSecondsCampaign += (long)Mathf.Floor((float)DateTime.Now.Subtract(mReg.timestampAtReload).TotalSeconds);
			mReg.timestampAtReload = System.DateTime.Now;
			
			// mind: also handle the scenario timer
			mReg.gameTimeSecondsScenario += (long)Mathf.Floor((float)DateTime.Now.Subtract(mReg.timestampAtScenarioStart).TotalSeconds);
			mReg.timestampAtScenarioStart = System.DateTime.Now;
		} else {
			mReg.timestampAtReload = System.DateTime.Now;
			mReg.timestampAtScenarioStart = System.DateTime.Now;
		}
		}
	}
	
	
	//----------------------------------------
	// main methods
	//----------------------------------------

	void Start () {
		// InitOnce must run before Run, because Run uses the registry objects that InitOnce
		// creates.
		InitOnce();
		Run();
		// Set last so that Update does nothing until both setup steps are done.
		flagInitFinished = true;
	}
	
	private bool flagMouseWheelActive = false;
	private float timestampMouseWheelActivation = 0f;
		
	private void Run() {
		try {
		// load the stored game options
		GameOptions.Load(mReg);
		// Only on the very first start: iOS defaults to iCloud and every other platform to
		// Dropbox.
		if(GameOptions.flagFirstGameStart) {
			if(Application.platform == RuntimePlatform.IPhonePlayer) {
				GameOptions.cloud = GameOptions.CLOUD_ICLOUD;
			} else {
				GameOptions.cloud = GameOptions.CLOUD_DROPBOX;
			}
			GameOptions.cloudAfterRestart = GameOptions.cloud;
		}
		
		// read game save files
		try {
	 		// The backend actually used is cloudAfterRestart, so a cloud change in the options
	 		// only takes effect on the next launch.
	 		if(GameOptions.cloudAfterRestart == GameOptions.CLOUD_ICLOUD) {
	 			mReg.myCloud = new ICloudWrapper();
	 			mReg.myCloud.SynchronizePull(true);
	 		}else {
	 			mReg.myCloud = new BoxitWrapper(mReg, boxitClient);
	 			mReg.myCloud.SynchronizePull(true);
	 		}
			
			GameOptions.cloud = GameOptions.cloudAfterRestart;	
		} catch {}
		mReg.iap = IAPUnibill.GetInstance(mReg);
				
		// should the full game be enabled (based on the stored in app purchase status)
		mReg.game.SetFullVersionTag(mReg.iap.IsFullVersion());
		mReg.game.CreateStarTwinkles();
		} catch {}
		// mind the order!
		mReg.gameSavesList = new GameSavesList();
		mReg.gameSavesList.Load();
		if(GameOptions.musicVol > 0) {
			mReg.mgrSound.SetActiveDialogMusic();
			mReg.mgrSound.PlayGameMusic();
		}
	    mReg.game.DisplayMainMenu();
	}
	
	void Update () {
		if(!flagInitFinished)
			return;
		
		// bypass this update if game action lies ahead
		if(mReg.game.flagMainUpdateBlocked || mReg.game.flagCharPoolBlock || messageDisplayer.IsMessagePending()) {
			return;
		}
		
		// USER INPUT
		if(mReg.game.isBattlefieldInputActive) {
			ProcessUserInput();
		}else {
			mouseClickStarted = false;
		}
		
		// HANDLE THE CURRENT SCENARIO
		if(mReg.sm.GetScenarioState() != Scenario.STATE_NEUTRAL && !mReg.game.isBusy) {
			if(mReg.sm.CanBeFinished()) {
				mReg.sm.SetCanBeFinished(false);
				int prevScenario = mReg.sm.GetScenId();
				int nextScenario = mReg.game.FinishScenario();
				// Replay: reload the save and push a second FinishScenario through STATE_LOADING,
				// then restart the same scenario id.
				if(panelMissionResult.flagReplayChosen) {
					bool flagFallen = false;
					// The defeat state has to be read before CallbackLoadGame, because the reload
					// can change it.
					if(mReg.sm.GetScenarioState() == Scenario.STATE_DEFEAT) {
						flagFallen = true;
					}
					mReg.game.CallbackLoadGame(GameSavesList.FILE_ID_AUTOSAVE, GameSavesList.MODE_LOCAL);
					if(flagFallen) {
						mReg.noOfDefeats++;
					}
					mReg.sm.SetScenarioState(Scenario.STATE_LOADING);
					mReg.game.FinishScenario();
					mReg.sm.SetCanBeFinished(true);
					panelAllyCamp.SetActive(false);
					
					mReg.game.panelMissionResult.flagReplayChosen = false;
					nextScenario = prevScenario;
				}else if(mReg.sm.GetScenarioState() == Scenario.STATE_DEFEAT) {
					mReg.game.CallbackLoadGame(GameSavesList.FILE_ID_AUTOSAVE, GameSavesList.MODE_LOCAL);
					mReg.noOfDefeats++;
					mReg.mgrSound.FadeToDialogMusic();
					mReg.game.ShowAllyCamp();
					return;
				}
				mReg.game.StartScenario(mReg.sm.GetCampaignId(), nextScenario, false);
			}
		}
		
		// CURSOR/CAM BEHAVIOR	
		// lock the cam onto the cursor while an action is in progress outside of the user's turn
		if (!mReg.game.IsUserTurn() && mReg.action.GetState() != ManagerAction.ST_START)
			mReg.camera.Lock(mReg.cursor.transform);
		else
			// free the cam again!
			mReg.camera.Unlock();
		
		// In hurry-up mode pending effects are dropped so the turn can advance without waiting for
		// them.
		if (mReg.game.IsHurryUp())
			mReg.effects.Purge();			
		
		isEffectBusy = mReg.effects.IsBusy();
		mReg.game.isCharBusy = mReg.charList.IsBusy();
		
		mReg.game.isBusy = mReg.game.isCharBusy || isEffectBusy || mReg.cursor.IsBusy() || mReg.game.panelTalk.IsBusy();
		// The command queue can override the busy flag, so it gets the final say for this frame.
		mReg.game.isBusy = mReg.cmdQueue.ProcessCommands(mReg.game.isBusy, mReg.game.IsHurryUp());

		if (!mReg.game.isBusy)
			mReg.action.bCriticalUserInput = false;
	}

	/// <summary>
	/// Order matters here: wheel zoom, then pinch, then panning, then long tap, then release tap.
	/// Pinch and panning return early so that they never select a tile.
	/// </summary>
	protected void ProcessUserInput() {
		// check for zoom input (mouse scroll wheel)
		float scroll = Input.GetAxis("Mouse ScrollWheel");
		// The wheel counts as one zoom gesture until it has been idle for more than 1 second;
		// after that the next scroll records a new zoom origin.
		if(scroll == 0) {
			if(flagMouseWheelActive) {
				if(Time.time - timestampMouseWheelActivation > 1) { 
					flagMouseWheelActive = false;
				}
			}
		}
		
		if (scroll > 0) {
			if(!flagMouseWheelActive) {
				flagMouseWheelActive = true;
				// The camera depth is captured only at the start of a wheel gesture, so it stays
				// the reference point for the whole zoom.
				mReg.game.panelHud.previousDistance = mReg.camera.transform.position.z;
			}
			timestampMouseWheelActivation = Time.time;
			mReg.camera.Magnify(1.0f);
		} else if (scroll < 0) {
			if(!flagMouseWheelActive) {
				flagMouseWheelActive = true;
				mReg.game.panelHud.previousDistance = mReg.camera.transform.position.z;
			}
			timestampMouseWheelActivation = Time.time;
			mReg.camera.Minify(1.0f);
		}

		// Multi-Touch pinch-to-zoom - only one of their fingers must be used for tile-selection!
		if (Input.touchCount == 2) {
			 t0 = Input.GetTouch(0);
			 t1 = Input.GetTouch(1);
			// make this multi-touch gesture prevail, if already another multi-touch gesture were undergoing
			if(t0.phase == TouchPhase.Moved || t1.phase == TouchPhase.Moved) {
				if(!GameController.flagMultiTouchActive) {
					mReg.game.panelHud.previousDistance = mReg.camera.transform.position.z;	// set the initial zoom point on the first move
					GameController.flagMultiTouchActive = true;
				}
				
				this.mouseClickStarted = false;
				
				// get current touch positions
				currTouch =  t0.position - t1.position;
				// get previous touch positions 
				prevTouch = (t0.position - t0.deltaPosition) - (t1.position - t1.deltaPosition);
				// get offset value
				touchDelta = currTouch.magnitude - prevTouch.magnitude;
				// apply zoom
				if (touchDelta > sensitivity) {
					mReg.camera.Magnify(Time.deltaTime * touchDelta * GameOptions.zoomSensitivity);
				}if (touchDelta < -sensitivity) {
					mReg.camera.Minify(Time.deltaTime * -touchDelta * GameOptions.zoomSensitivity);
				}
			}
			return; // take care: multi-touch introduced cursor selection issues - 'outsourced' the original tile selection code
		} else if(GameController.flagMultiTouchActive) {	// reset the flag as soon as all touches have been removed
			if(Input.touchCount <= 1) {
				GameController.flagMultiTouchActive = false;
				
				// calculate the current "camOrigX" and "camOrigY" positions
				if(Input.touchCount == 1) { // input.touchcount could be 0
					mReg.camera.FixDragOriginAfterPinch(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
				}
			}
			return;
		}
		
		if (tileGridCamera.IsPanningActive())
			return;
		
		// MOVE/ATTACK VIA 'DRAG AND DROP'
		if (Input.GetMouseButtonDown(0)) {
			this.mouseClickStarted = true;
			this.timestampClickStarted = Time.time;
		}
				
		// kick-off the action panel (for every tile)
		if (mReg.game.IsUserTurn() && !mReg.game.isBusy && Input.GetMouseButton(0) && this.mouseClickStarted) {
			if (Input.mousePosition.y >= GameConfiguration.BATTLEFIELD_Y * Screen.height) {
				if (Input.mousePosition.x <= GameConfiguration.BATTLEFIELD_WIDTH * Screen.width) {
					// A long tap means the button was held for more than 0.52 s without dragging.
					if ((Time.time - this.timestampClickStarted) > GameConfiguration.LONG_TAP_TIMER)
						if(tileGridCamera.IsDragActive() == false) {
							Coord position = null;
						
							ray          = Camera.main.ScreenPointToRay(Input.mousePosition);
						
							if (Physics.Raycast(ray, out hit))
								position  = mReg.tileGrid.GetHitPosition(hit);
							
							// move onto the tapped tile while an action is pending
						if(mReg.action.uiState != ManagerAction.UI_STATE_START) {	
							// verify that the target is not occupied by another character
							if(position != null && mReg.charList.Get(position) == null) {
								mReg.game.previouslyTappedGridPos.Set(mReg.cursor.GetX(), mReg.cursor.GetY());
								mReg.cursor.SetXY(position);			
								this.mouseClickStarted = false;
								mReg.action.Move();
							}
						}
					}
					
					if((Time.time - this.timestampClickStarted) > GameConfiguration.LONG_TAP_TIMER)
						if(tileGridCamera.IsDragActive() == false) {
							Coord position = null;
						
							ray          = Camera.main.ScreenPointToRay(Input.mousePosition);
						
							if (Physics.Raycast(ray, out hit))
								position  = mReg.tileGrid.GetHitPosition(hit);
							
							// check, if the user tapped onto an outpost during an ongoing battle 
							// in order to call the ally pool	
						if(position != null
						&& mReg.objList.IsOutpostAlly(position.GetX(), position.GetY())
						&& mReg.sm.GetScenarioState() == Scenario.STATE_NEUTRAL 
						&& mReg.action.uiState == ManagerAction.UI_STATE_START) {						// pseudo interface for menu action 'charpool'
								mReg.game.previouslyTappedGridPos.Set(mReg.cursor.GetX(), mReg.cursor.GetY());
								mReg.cursor.SetXY(position);			
								this.mouseClickStarted = false;
								mReg.game.ShowCharPool(Char.TEAM_ALLY);
								return;
						}
						
						// check, if the user tapped onto a char in order to call the action panel
						// only allowed during the level preparation phase
						Char targetChar = mReg.charList.Get(position); 										
						if(targetChar != null 
						&& mReg.sm.GetScenarioState() == Scenario.STATE_NEUTRAL) {				// pseudo interface for menu action 'actionpanel'
							mReg.game.previouslyTappedGridPos.Set(mReg.cursor.GetX(), mReg.cursor.GetY());
							mReg.cursor.SetXY(position);			
							this.mouseClickStarted = false;
							mReg.game.MenuActionCharacters();
							return;
						}
					}
					
				}
			}
		}
		
		// A short tap fires on release, and only if no drag happened and no critical input or
		// character animation is running.
		if(this.mouseClickStarted && !Input.GetMouseButton(0)) {
			this.mouseClickStarted = false;
			
			if (!tileGridCamera.IsDragActive() && mReg.game.IsUserTurn() && !mReg.action.bCriticalUserInput && !mReg.game.isCharBusy) {
				if (Input.mousePosition.y >= GameConfiguration.BATTLEFIELD_Y * Screen.height) {
					if (Input.mousePosition.x <= GameConfiguration.BATTLEFIELD_WIDTH * Screen.width) {
						ray = Camera.main.ScreenPointToRay(Input.mousePosition);
						if (Physics.Raycast(ray, out hit)) {
							Coord position = mReg.tileGrid.GetHitPosition(hit);
							GridTap(position.GetX(), position.GetY());
						}
					}
				}
			}
		}
		
		// zoom and scrolling
		if(mReg.game.IsUserTurn() == true)
			tileGridCamera.ProcessUserInput();

	}
	
	//----------------------------------------
	// access methods
	//----------------------------------------
	protected void GridTap(int gridX, int gridY) {
		// Grid coordinates start at 1; taps outside 1..cols and 1..rows are ignored.
		if (gridX >= 1 && gridY >= 1 && gridX <= mReg.tileGrid.GetColsCount() && gridY <= mReg.tileGrid.GetRowsCount()) {

			// mind: the previously tapped position is important in case the movement calc must be recalced:
			// see ManagerAction for further infos!
			mReg.game.previouslyTappedGridPos.Set(mReg.cursor.GetX(), mReg.cursor.GetY());
			mReg.cursor.SetXY(gridX, gridY);												// select the new tile/character and leave the tile selection in place

			// call the outposts ally pool as soon as a user taps an outpost (in case no char is currently cursored)
			if(mReg.ce.GetCharacterCursored() == null
			&& mReg.objList.IsOutpostAlly(mReg.cursor.GetX(), mReg.cursor.GetY())
			&& mReg.action.uiState == ManagerAction.UI_STATE_START) {
				mReg.mat.RemoveRangeTilesMov();
				mReg.mat.RemoveRangeTilesSPMAttack();
				mReg.game.ShowCharPool(Char.TEAM_ALLY);
				return;
			}
			
			try {
				// Exceptions from the action are swallowed so that one bad tap cannot stop the
				// frame loop.
				mReg.action.Execute(null);
			} catch {}
			
		}
		
	}
			
	/// <summary>
	/// Builds all registry services. ManagerAction is created last because it depends on the rest,
	/// and any exception leaves setup only partly done.
	/// </summary>
	private void InitOnce () {
		try {
		mReg          = new SystemRegistry();
		mReg.fader    = fader;
		// adapt to device screen (resizes the ortho camera)
		AdaptToScreenDimensions();
		
		// MOVED HERE DUE TO CAMERA
		textUsedSPM.Init(mReg, orthoCamera.GetComponent<Camera>());
        textUsedSPM.EnforceRenderQueue(0);
		
	    mReg.game            = new GameService(mReg, textUsedSPM, orthoCamera, scrollListCamera,
	    panelHud, panelTalk, panelAllyCamp, 
	    actionPanel, panelCharPool, panelItemManager, panelMissionDescription, panelMissionResult, panelMissionStatistics, 
	    panelCampaign, panelOptions, panelCharacterStats, panelCharacterInv, panelCharacterStatistics, panelItemEquipping, 
	    panelItemAssignment, panelMercenaryMarket, panelOptimizeArmy, dlgYesNo, dlgMessage, panelLoadSave, messageDisplayer,
	    mainMenu, gameLogo, panelScenarioSelection, gameVersion, starTwinkle);
	    mReg.cfg             = new GameConfiguration();
		gameObject.GetComponent<AndroidBackButton>().Init(mReg);
	    
		gameLogo.Init(mReg, mReg.game.orthoCamera);
		gameLogo.SetPosition(0f, 0f, 1f);

	    mReg.factory    = GameObject.Find("PrefabFactory").GetComponent<PrefabFactory>();
	    mReg.mgrSound   = GameObject.Find("ManagerSound").GetComponent<ManagerSound>();
		mReg.battlefield = GameObject.Find("Battlefield");
		
		// wether dark or bright logo
		if(Randomizer.getInt(1, 2) == 2) {
			gameLogo.ChangeMaterial(mReg.factory.GetMaterial("l1.png"));
		}
		
	    mReg.tileGrid   = mReg.factory.CreateTileGrid(mReg, 0, new int[,] { { 1 } });
	    this.tileGridCamera = Camera.main.GetComponent<TileGridCamera>();
	    mReg.camera     = this.tileGridCamera;
	    
		mReg.cameraObjects = this.objectsCamera;
		mReg.cameraZoomImage = this.zoomImageCamera;
		mReg.cameraMessage = this.messageCamera;
		mReg.cameraScroll = this.scrollListCamera.GetComponent<Camera>();
	    
		tileGridCamera.Init(mReg.tileGrid);
	    mReg.cursor = mReg.factory.CreateCursor(mReg);
	    mReg.cursor.SetActive(false);
	
	    mReg.effects     = new EffectList();
	    mReg.charList    = new CharList(mReg);
	    mReg.buffList    = new BuffList(mReg);
	
	    mReg.allyPool    = new CharPool(mReg, Char.TEAM_ALLY);
	    mReg.enemyPool   = new CharPool(mReg, Char.TEAM_ENEMY);
	    mReg.sm          = new ManagerScenario(mReg);
		mReg.cmdQueue    = new CommandQueue(mReg);
	    mReg.objList     = new ObjList(mReg);
	    
		// setup the various coordlists
	    mReg.rangeTilesMov      = new CoordList();
		mReg.rangeTilesSPMAttack      = new CoordList();
	    mReg.affectedAreaTiles  = new CoordList();
		
		mReg.items       = new ManagerItems(mReg);
		mReg.cmps        = new Campaigns(mReg);
 
		mReg.pm = new ManagerPersistency(mReg);
		mReg.ce = new EngineCharacter(mReg);
		mReg.mat = new ManagerActionTiles(mReg);
		
		// set up the controllers after everything else is set up properly
	    mReg.action   = new ManagerAction(mReg, actionPanel);
	
		// init static class references
		SPMMini.SetReg(mReg);
		
		// init the panels 
	    panelHud.Init(mReg);
		messageDisplayer.Init(mReg);        
		} catch {}
	}
	
	private void AdaptToScreenDimensions () {
		// calculate scale
		mReg.scaleX = _scaleFactor * (Screen.width / (float)_gameWidth);
		mReg.scaleY = _scaleFactor * (Screen.height / (float)_gameHeight);
		
		// take note of the original resolution
		mReg.screenWidthGame = _gameWidth;
		mReg.screenHeightGame = _gameHeight;

		try {
	    mReg.sum = Int64.Parse(_sum);
		} catch {}

		// calc the drag threshold
		SystemRegistry.DRAG_THRESHOLD_PIXEL = (int)(SystemRegistry.DRAG_THRESHOLD_PCT_OF_SCREEN_HEIGHT * Screen.height);
		SystemRegistry.DRAG_THRESHOLD_PIXEL_SCROLL_LIST = (int)(SystemRegistry.DRAG_THRESHOLD_PCT_OF_SCREEN_HEIGHT_SCROLL_LIST * Screen.height);
		
		// adapt to any resolution
		// orthoZoom = smallest screen height / 2 - needed pixels
		orthoCamera.orthographicSize = Screen.height / 2;
		scrollListCamera.GetComponent<Camera>().orthographicSize = Screen.height / 2;
		this.messageCamera.GetComponent<Camera>().orthographicSize = Screen.height / 2;
	}
}
