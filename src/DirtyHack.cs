/// <summary>
/// Small fixes for data that older versions stored or labelled in an awkward way.
/// </summary>
public static class DirtyHack {
	/// <summary>
	/// Scenario ids above 99 are variants of the scenario id / 10 and are labelled with that id on
	/// the map, so 190 shows as 19.
	/// </summary>
	public static string MapScenarioId(int id) {
		if (id > 99) {
			return (id / 10) + string.Empty;
		}
		return id + string.Empty;
	}

	/// <summary>
	/// Names typed into the input field could end in a line break, which older saves kept.
	/// </summary>
	public static string RemoveTrailingParagraph(string s) {
		return s.TrimEnd('\n', '\r', '^');
	}
}
