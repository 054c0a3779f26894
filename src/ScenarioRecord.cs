/// <summary>
/// Describes one scenario on the campaign map: its id, the scenario it becomes available after,
/// title, level, type (one of the TYPE constants), map coordinate and whether it has been
/// accomplished, which starts false.
/// </summary>
public class ScenarioRecord {
	public const int TYPE_MAIN_STORY = 0;
	public const int TYPE_BONUS_ONCE = 1;
	public const int TYPE_BONUS_REPEAT = 2;
	public const int TYPE_MAIN_STORY_BOTTLENECK = 3;
	
	public int id;
	public int availableAfterId;
	public string title;
	public int level;
	public bool flagAccomplished;
	public int type;
	
	public Coord mapCoord;
	
	public ScenarioRecord(int id, int availableAfterId, string title, int level, int type, int x, int y) {
		this.id = id;
		this.availableAfterId = availableAfterId;
		this.title = title;
		this.level = level;
		this.flagAccomplished = false;
		this.type = type;
		this.mapCoord = new Coord(x, y);
	}
}
