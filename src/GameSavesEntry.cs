/// <summary>
/// Holds the summary fields for one saved game. The constructor sets fileId to -100, zeroes the
/// counters and playtime, blanks the strings, and starts minDifficultyUsed at
/// GameOptions.DIFFICULTY_5.
/// </summary>
public class GameSavesEntry
{
	public				int					fileId;
	public				int					runningNo;
	public				string				campaignName;
	public				int					silver;
	public				int					accomplishedScenarios;
	public				string				timestamp;
	public				int					rating;
	public				int					ratingMax;
	public				int					minDifficultyUsed;
	public				string				content;
	public				string				campaignInfo;
	/// <summary>
	/// This is a long, unlike the other counters, which are int.
	/// </summary>
	public				long				playtime;
	
	
	public GameSavesEntry()
	{
		fileId				= -100;
		runningNo			= 0; 
		campaignName		= string.Empty;
		silver				= 0;
		accomplishedScenarios	= 0;
		timestamp			= string.Empty;
		rating				= 0;
		ratingMax			= 0;
		minDifficultyUsed	= GameOptions.DIFFICULTY_5;
		content				= string.Empty;
		campaignInfo		= string.Empty;
		playtime			= 0;
	}
	
}
