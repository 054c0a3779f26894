/// <summary>
/// Holds one mercenary's saved data: class id, names, level, elite level, experience and whether it
/// was bought.
/// </summary>
public class MercRecord {
	public byte classId;
	public string name;
	public string displayName;
	public int lvl;
	public int eliteLvl;
	public int exp;
	public bool wasBought;
	
	public MercRecord() {
	}
}
