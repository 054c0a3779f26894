/// <summary>
/// Holds the program's fixed settings as constants that other classes read directly; it has no
/// instance fields, even though GameController creates one and stores it in the registry. The
/// groups cover touch timing, battlefield screen bounds, color and sound ids, save-format tags,
/// music and image file names, and movement speeds. GameController reads the battlefield bounds and
/// the long-tap timer to filter taps. GameOptions seeds its stored game id from GAME_ID.
/// </summary>
public class GameConfiguration {
	/// <summary>
	/// GameOptions uses this as its default game id, writes it into the options file and reads it
	/// back over the default.
	/// </summary>
	public const string GAME_ID  	        = "TaM";
	public const int MAX_LOCAL_SAVES       = 100;
	public const int MAX_CLOUD_SAVES       = 20;
	public const int SELL_PER_CENT 	        = 20;	// selling an item brings back 20% of its market price
	public const string GAME_VERSION       = "2.3.8";
	// touch related constants
	public const float LONG_TAP_TIMER      = 0.52f;		// in seconds
	/// <summary>
	/// GameController's long-tap branch runs only once a held press lasts strictly longer than
	/// LONG_TAP_TIMER above: a 0.6 s hold passes, a 0.52 s hold does not.
	/// </summary>
	public const float VERY_LONG_TAP_TIMER = 0.9f;
	// blind spot constants
	public const float BATTLEFIELD_WIDTH   = 0.865f;	// portion of the screen
	/// <summary>
	/// Battlefield taps also need y ≥ 0.1 × screen height, in Unity mouse coordinates measured from
	/// the bottom edge; at 1080 pixels high, presses below y 108 are ignored.
	/// </summary>
	public const float BATTLEFIELD_Y	    = 0.1f;		// portion of the screen
	// missions with less players will get a free license
	public const int NO_FREE_TO_PLAY       = 8;
	// some camera constants
	public const float CHAR_SCALE          = 1.0f;
	public const float GLOBAL_FONT_BASIC_SCALE = 1.1f;
	// make buddies with less personal initiative act faster
	public const int NEXT_ALLY_DELAY       = 450;
	// some colors
	public const int COLOR_WHITE     = 0;
	public const int COLOR_BLUE      = 1;
	public const int COLOR_RED       = 2;
	public const int COLOR_TEXT      = 3;
	public const int COLOR_BLACK     = 4;
	public const int COLOR_GREY      = 5;
	public const int COLOR_GREEN     = 6;
	public const int COLOR_PURPLE    = 7;
	public const int COLOR_GREY_DARK = 8;
	public const int COLOR_HUD	     = 9;		// light black
	/// <summary>
	/// Shares the value 4 with COLOR_BLACK, so a comparison by id cannot tell the two apart; the
	/// other ids run from 0 to 10 without gaps.
	/// </summary>
	public const int COLOR_ITEM_PURPLE = COLOR_BLACK;
	public const int COLOR_PURPLE_LIGHT = 10;
	// movement related config
	public const float CHAR_MOVE_SPEED  	= 0.16f;
	public const float CHAR_HALF_STEP_SPEED = 0.3f;
	public const float CHAR_CHARGE_SPEED 	= 0.03f;
	public const float CURSOR_MOVE_SPEED 	= 0.105f;
	public const float CAMERA_SCROLL_SPEED_FAST = 0.014f;
	// play style
	public const bool AGGRESSIVE_PLAYSTYLE = true;
	// control
	public const float BUTTON_RIGHT_X = 0.8665f;
	public const float BUTTON_RIGHT_Y = 0.866f;
	public const float BUTTON_LEFT_X = 0.001f;
	public const float BUTTON_LEFT_Y = 0.866f;
// save game format - WARNING: backward compatibility might be broken...
public const string DEF_SAVE_GAME_FORMAT_01 = "TM_01";
/// <summary>
/// The three tags differ only in their trailing number, and as constants they are built into every
/// caller when the code is compiled.
/// </summary>
public const string DEF_SAVE_GAME_FORMAT_02 = "TM_02";
public const string DEF_SAVE_GAME_FORMAT_03 = "TM_03";
//------------------------------------------------------------
// Scenarios
//------------------------------------------------------------
public const int  DEF_SCENARIO_CAMP 	= 0;
	//------------------------------------------------------------
	// Sounds
	//------------------------------------------------------------
	public const string SOUND_GAME_MUSIC_DIALOG  = "/game_music_dialog.mp3";
	public const string SOUND_GAME_MUSIC_BATTLE1 = "/game_music_battle1.mp3";
	public const string SOUND_GAME_MUSIC_BATTLE2 = "/game_music_battle2.mp3";
	// soundIds for the sound helper class
	public const byte SOUND_NONE                    = 0;
	/// <summary>
	/// Sound ids are byte constants numbered consecutively from SOUND_NONE at 0 up to 42, so the
	/// next free id is 43, well inside the byte range of 0 to 255.
	/// </summary>
	public const byte SOUND_SLASH					= 1;
	public const byte SOUND_ARROW					= 2;
	public const byte SOUND_THUNDER					= 3;
	public const byte SOUND_FIRE       			    = 4;
	public const byte SOUND_HEAL					= 5;
	public const byte SOUND_BOAR					= 6;
	public const byte SOUND_SKULL					= 7;
	public const byte SOUND_SPEAR					= 8;
	public const byte SOUND_CASH_REGISTER			= 9;
	public const byte SOUND_STAFF_MISSILE			= 10;
	public const byte SOUND_BEWITCH    			    = 11;
	public const byte SOUND_BTN_CLICK   	  	    = 12;
	public const byte SOUND_EXPLODE    			    = 13;
	public const byte SOUND_DEATH       		    = 14;
	public const byte SOUND_ANIMAL_GROWL		    = 15;
	public const byte SOUND_TELEPORT    		    = 16;
	public const byte SOUND_WAR_CRY    			    = 17;
	public const byte SOUND_SLASH2	    		    = 18;
	public const byte SOUND_MAGIC_MISSILE   	    = 19;
	public const byte SOUND_SPEAR2	    		    = 20;
	public const byte SOUND_SPEAR3	    		    = 21;
	public const byte SOUND_ARROW2	    		    = 22;
	public const byte SOUND_BODY_HIT    		    = 23;
	public const byte SOUND_SHIELD      		    = 24;
	public const byte SOUND_MEDITATE    		    = 25;
	public const byte SOUND_WOLF		    		= 26;
	public const byte SOUND_KNIFE_THROW 		    = 27;
	public const byte SOUND_KNIFE_SLASH1 	  	    = 28;
	public const byte SOUND_KNIFE_SLASH2           = 29;
	public const byte SOUND_SPIDER  	            = 30;
public const byte SOUND_FIRE_MISSILE   	        = 31;
public const byte SOUND_VANISH       	        = 32;
public const byte SOUND_POISON              	= 33;
public const byte SOUND_ITEM_DROP               = 34;
	public const byte SOUND_LEVEL_UP            	= 35;
	public const byte SOUND_VAMPIRE            	= 36;
	public const byte SOUND_FAILURE            	= 37;
	public const byte SOUND_GIANT               	= 38;
	public const byte SOUND_STAR_BURST       	    = 39;
	public const byte SOUND_SHIELD2      	    	= 40;
	public const byte SOUND_CHEST_OPEN        	= 41;
	public const byte SOUND_CRITICAL_BLOOD_SPLATTER        	= 42;
// image paths
public const string IMG_RANGE_ATK_SPM   =   "ra_range.png";
/// <summary>
/// Some names here carry a leading slash, like the music files above, and others do not, so each
/// must be kept exactly as written.
/// </summary>
public const string IMG_ELITE           = "/elite.png";
public const string IMG_TRANSPARENT_TILE = "/bg_tile_transparent.png";
public const string IMG_EFFECT_BLOOD_SPLASH = "ef_blood_splash.png";
public const string IMG_EFFECT_DISTRACT = "ef_bewitch.png";
public const string IMG_EFFECT_HEAL = "ef_heal.png";
public const string IMG_EFFECT_SKULL = "ef_drain_life.png";
public const string IMG_EFFECT_STAFF = "ef_staff_missile.png";
public const string IMG_EFFECT_WEAKEN = "ef_curse.png";
public const string IMG_EFFECT_FIRE_HOLY = "ef_holy_fire.png";
public const string IMG_EFFECT_STEALTH = "ef_stealth.png";
    /// <summary>
    /// This is the only static field rather than a const, so it can be changed at run time, and
    /// callers read its current value instead of one fixed at compile time.
    /// </summary>
    public static int DEF_MAX_CHAR_POOL_SIZE     = 48;
}
