using System;

/// <summary>
/// The game's one source of random numbers.
/// </summary>
public static class Randomizer {
	private static Random random = new Random();

	/// <summary>
	/// A whole number from min to max, both included.
	/// </summary>
	public static int getInt(int min, int max) {
		return random.Next(min, max + 1);
	}

}
