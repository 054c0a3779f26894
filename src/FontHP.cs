using UnityEngine;

/// <summary>
/// The text over the battlefield that names the skill a unit used.
/// </summary>
public class FontHP : FontBasic {
	/// <summary>
	/// Draw order among the battlefield texts; the screen-space texts here are all drawn alike.
	/// </summary>
	public void EnforceRenderQueue(int q) {
	}
}
