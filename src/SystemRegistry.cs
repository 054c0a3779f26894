using UnityEngine;
using System;

/// <summary>
/// Central registry of the game's services and shared state; GameController fills it in InitOnce
/// and every other class reaches the rest of the game through it.
/// </summary>
public class SystemRegistry {
	// drag thresholds as a share of the screen height; GameController turns them into pixels
	public static float DRAG_THRESHOLD_PCT_OF_SCREEN_HEIGHT = 0.02f;
	public static float DRAG_THRESHOLD_PCT_OF_SCREEN_HEIGHT_SCROLL_LIST = 0.015f;
	public static int DRAG_THRESHOLD_PIXEL;
	public static int DRAG_THRESHOLD_PIXEL_SCROLL_LIST;

	// services
	public GameService game;
	public GameConfiguration cfg;
	public PrefabFactory factory;
	public ManagerSound mgrSound;
	public ManagerAction action;
	public ManagerScenario sm;
	public ManagerItems items;
	public ManagerPersistency pm;
	public ManagerActionTiles mat;
	public IEngineCharacter ce;
	public CommandQueue cmdQueue;
	public Campaigns cmps;
	public GameSavesList gameSavesList;
	public ICloudStore myCloud;
	public IAPUnibill iap;
	public CameraFade fader;

	// battlefield
	public GameObject battlefield;
	public TileGrid tileGrid;
	public TileGridCamera camera;
	public Camera cameraObjects;
	public Camera cameraZoomImage;
	public Camera cameraMessage;
	public Camera cameraScroll;
	public GridCursor cursor;
	public EffectList effects;
	public CharList charList;
	public BuffList buffList;
	public CharPool allyPool;
	public CharPool enemyPool;
	public ObjList objList;
	public CoordList rangeTilesMov;
	public CoordList rangeTilesSPMAttack;
	public CoordList affectedAreaTiles;

	// screen
	public float scaleX;
	public float scaleY;
	public float screenWidthGame;
	public float screenHeightGame;
	public long sum;

	// campaign state
	public int rating;
	public int minDifficultyUsed = GameOptions.DIFFICULTY_5;
	public int noOfDefeats;
	public int noOfRetreats;
	public int lastUsedSeed;
	public long gameTimeSecondsCampaign;
	public long gameTimeSecondsScenario;
	public DateTime timestampAtReload = DateTime.Now;
	public DateTime timestampAtScenarioStart = DateTime.Now;
}
