/// <summary>
/// Describes one scripted scenario event. eventType holds an EVT_ code for the trigger, and
/// actionType holds an ACTION_ code for the response. The remaining fields are the action's
/// parameters: a character name, a number, two coordinates and a string table. The object only
/// stores these values and a fired flag, and other code reads them through the getters to carry out
/// the action.
/// </summary>
public class GameEvent
{
	/// <summary>
	/// These trigger codes go in eventType.
	/// </summary>
	public const 		int					EVT_NEW_SCENARIO					= 1;
	public const 		int					EVT_KILLED							= 2;
	public const 		int					EVT_TURN_ENDED						= 3;
	public const 		int					EVT_SCENARIO_WON					= 4;
	public const 		int					EVT_SCENARIO_LOST					= 5;
	public const 		int					EVT_POOL_CONQUERED					= 6;
	public const 		int					EVT_TURN_STARTED					= 7;
									
	
	/// <summary>
	/// These action codes go in actionType. The values have gaps and are grouped by tens, so a new
	/// code must not reuse an existing value.
	/// </summary>
	public const 		int					ACTION_NONE							= 0;
	public const 		int					ACTION_SCEN_WON						= 1;
	public const 		int					ACTION_SCEN_WON_AFTER_POSITION_REACHED	= 2;
	public const 		int					ACTION_SCEN_LOSS					= 3;
	public const 		int					ACTION_TALK							= 4;
	public const 		int					ACTION_TALK_AFTER_POSITION_REACHED	= 5;
	public const 		int					ACTION_SCEN_LOSS_AFTER_POSITION_REACHED = 6;
	public const 		int					ACTION_SCEN_LOSS_ALL_DEFEATED		= 7;
	public const 		int					ACTION_SET_POOL_FLAG				= 10;
	public const 		int					ACTION_SET_POOL_FLAG_AFTER_POSITION_REACHED = 11;
	public const 		int					ACTION_SET_ELITE_LVL_AFTER_POSITION_REACHED = 12;
	
	public const 		int					ACTION_DISABLE_ALLY					= 19;
	public const 		int					ACTION_ACTIVATE_ALLY				= 20;
	public const 		int					ACTION_ACTIVATE_ENEMY_OR_NEUTRAL	= 21;
	public const 		int					ACTION_DEACTIVATE_CHAR				= 22;
	public const 		int					ACTION_SET_CURSOR					= 23;
	public const 		int					ACTION_SPAWN_RANDOM_ALLY			= 25;
	public const 		int					ACTION_SPAWN_RANDOM_ENEMY			= 26;
	public const 		int					ACTION_ACTIVATE_RANDOM_ALLY			= 27;
	public const 		int					ACTION_ADD_OUTPOST_ALLY				= 28;
	public const 		int					ACTION_ADD_OUTPOST_ENEMY			= 29;
	public const 		int					ACTION_MARK_AS_HUNTED				= 30;
	public const 		int					ACTION_SET_COURIER_POS				= 31;
	public const 		int					ACTION_SET_HP						= 32;
	public const 		int					ACTION_SET_WAYPOINTS				= 33;
	public const		int					ACTION_SET_BUFF					    = 34;

	public const 		int					ACTION_DECLARE_WAR					= 40;
	public const 		int					ACTION_DECLARE_PEACE				= 41;

	public const		int 				ACTION_ADD_ITEM_TO_INVENTORY		= 50;
	public const		int 				ACTION_EQUIP_ITEM					= 51;
	public const		int 				ACTION_ADD_SILVER					= 52;
	public const		int 				ACTION_FORCE_SET					= 53;
	public const		int 				ACTION_ADD_HIRABLE_MERC				= 54;
	public const		int 				ACTION_SET_KEY_FLAG					= 55;
	public const		int 				ACTION_SET_AI_ROLE					= 56;
	
	
	public const 		int					ACTION_HINTS						= 90;
	public const 		int					ACTION_FORCE_END_TURN				= 91;
	public const 		int					ACTION_START_NEXT_SCENARIO			= 92;
	
	
	/// <summary>
	/// Placeholders to pass for the parameters that a given action doesn't use.
	/// </summary>
	public const 		int					IGNORE_NUMBER						= -1;
	public const 		string				IGNORE_STRING						= "";
	public static Coord IGNORE_COORD			= new Coord(0, 0);
	public const 		string[,] 			IGNORE_DATA_ARRAY					= null;
	
	
	private				int					eventType;
						/// <summary>
						/// These fields have no modifier, so C# makes them private.
						/// </summary>
						int					actionType;
						string				affectedChar;
						int					number;
						Coord				coord;
						Coord				coord2;
						string[,]			dataArray;
						bool				flagFired;
						

	/// <summary>
	/// The conversation argument is stored as dataArray and returned by GetDataArray. Every event
	/// starts unfired.
	/// </summary>
	public GameEvent(	int eventType, 
							 int actionType,
							 string affectedChar,
							 int number,
							 Coord coord,
							 Coord coord2,
							 string[,] conversation)
	{
		this.eventType			= eventType;
		this.actionType			= actionType;
		this.affectedChar		= affectedChar;
		this.number				= number;
		this.coord				= coord;
		this.coord2				= coord2;
		dataArray				= conversation;
		flagFired				= false;
	}
	
	
	public int GetEventType()
	{
		return	eventType;
	}
	
	
	public int GetActionType()
	{
		return	actionType;
	}
	
	
	public string GetCharName()
	{
		return	affectedChar;
	}
	
	
	public int GetNumber()
	{
		return	number;
	}
	
	
	public Coord GetCoord()
	{
		return	coord;
	}
	
	
	public Coord GetCoord2()
	{
		return	coord2;
	}
	
	
	public string[,] GetDataArray()
	{
		return	dataArray;
	}
	
		
	/// <summary>
	/// The class only stores this flag. It does nothing itself to stop an event from running again.
	/// </summary>
	public void SetFired(bool flag)
	{
		flagFired		= flag;
	}
	
	
	public bool IsFired()
	{
		return	flagFired;
	}
}
