/// <summary>
/// Defines the ally, enemy and neutral faction ids, gives each a display name and colour, and
/// decides whether two factions are at war. Allies and enemies always fight each other. War between
/// neutrals and either side depends on two static flags that the whole program shares.
/// </summary>
public class Faction 
{
	public 		const		int 			ALLY					= 0;
	public	 	const		int 			ENEMY					= 1;
	public	 	const		int 			NEUTRAL					= 2;
	
	private static			bool			flagWarNeutralAlly;
	private static			bool			flagWarNeutralEnemy		= false;
		

	public Faction()
	{

	}


	public static void DeclareWarNeutralEnemy(bool flag)
	{
		flagWarNeutralEnemy			= flag;
	}


	public static bool IsWarNeutralEnemy()
	{
		return						flagWarNeutralEnemy;	
	}


	public static void DeclareWarNeutralAlly(bool flag)
	{
		flagWarNeutralAlly			= flag;
	}


	public static bool IsWarNeutralAlly()
	{
		return						flagWarNeutralAlly;	
	}


	/// <summary>
	/// Any id other than ALLY or ENEMY, even one out of range, gets the neutral name. GetColor does
	/// the same with its colour.
	/// </summary>
	public static string GetName(int factionId)
	{
		switch(factionId)
		{
			case	ALLY:
				return	"Ally units (blue flag)";

			case	ENEMY:
				return	"Enemy units (red flag)";

			default:
				return	"Neutral units (yellow flag)";
		}
	}


	public static int GetColor(int factionId)
	{
		switch(factionId)
		{
			case	ALLY:
				return	FontColor.COLOR_POSITIVE;	

			case	ENEMY:
				return	FontColor.COLOR_NEGATIVE;

			default:
				return	FontColor.COLOR_UTILITY;
		}
	}


	public static bool IsWarBetween(int faction1, int faction2)
	{
		// The table is rebuilt on each call so it reads the current flags. For example,
		// IsWarBetween(NEUTRAL, ENEMY) returns table[2][1], which is IsWarNeutralEnemy(). The
		// table is symmetric, and ids outside 0 to 2 throw IndexOutOfRangeException.
		bool[][]		table		= new bool[][]
		 						  {
			/* in relation to ALLY */			new bool[] {		false,				true,					IsWarNeutralAlly()		},
			/* in relation to ENEMY */			new bool[] {		true,				false,					IsWarNeutralEnemy()		},
			/* in relation to NEUTRAL */		new bool[] {		IsWarNeutralAlly(),	IsWarNeutralEnemy(),	false					},			
		                                  	  };

		return							table[faction1][faction2];
	}
	
}
