/// <summary>
/// A character class: its name and images, base attributes, how it attacks and which skills it has.
/// </summary>
public class CharClassSpecification {
	public string className;
	public string classImageName;
	public int portraitIndex;
	public int hp;
	public int hpPerLvl;
	public int atk;
	public int atkPerLvl;
	public int def;
	public int movRange;
	public int rangeType;
	public int atkType;
	public int price;
	/// <summary>
	/// Skill ids stored as plain ints, which Char.CanUseSPM searches.
	/// </summary>
	public int[] skills;

	/// <summary>
	/// Every value is stored as given. The skills come last as a params list, so a class may be
	/// given none.
	/// </summary>
	public CharClassSpecification(string className, string classImageName, int portraitIndex, int hp, int hpPerLvl, int atk, int atkPerLvl, int def, int movRange, int rangeType, int atkType, int price, params SPM.ID[] skills) {
		this.className = className;
		this.classImageName = classImageName;
		this.portraitIndex = portraitIndex;
		this.hp = hp;
		this.hpPerLvl = hpPerLvl;
		this.atk = atk;
		this.atkPerLvl = atkPerLvl;
		this.def = def;
		this.movRange = movRange;
		this.rangeType = rangeType;
		this.atkType = atkType;
		this.price = price;
		// Each SPM.ID is converted to its int value, keeping the order; with no skills the array
		// is empty.
		this.skills = new int[skills.Length];
		for (int i = 0; i < skills.Length; i++) {
			this.skills[i] = (int)skills[i];
		}
	}
}
