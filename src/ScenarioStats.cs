using System.IO;
using UnityEngine;

/// <summary>
/// The counters of the scenario being played, shown in the mission statistics and kept in saves.
/// </summary>
public class ScenarioStats {
	public int statAlliesMoved;
	public int statEmployedAllies;
	public int statAttacks;
	public int statEnemiesDefeated;
	public int statAlliesDefeated;
	public int statDamageDealt;
	public int statDamageTaken;

	public void Load(BinaryReader br) {
		statAlliesMoved = br.ReadInt32();
		statEmployedAllies = br.ReadInt32();
		statAttacks = br.ReadInt32();
		statEnemiesDefeated = br.ReadInt32();
		statAlliesDefeated = br.ReadInt32();
		statDamageDealt = br.ReadInt32();
		statDamageTaken = br.ReadInt32();
	}
	public void Save(BinaryWriter bw) {
		bw.Write(statAlliesMoved);
		bw.Write(statEmployedAllies);
		bw.Write(statAttacks);
		bw.Write(statEnemiesDefeated);
		bw.Write(statAlliesDefeated);
		bw.Write(statDamageDealt);
		bw.Write(statDamageTaken);
	}
}
