using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The visual effects playing on the battlefield (hits, spells); the game stays busy while one
/// plays.
/// </summary>
public class EffectList {
	public const float EFFECT_SECONDS = 0.5f;

	private class Effect {
		public int effectId;
		public Coord target;
		public float endTime;
	}

	private List<Effect> effects = new List<Effect>();

	public EffectList() {
	}

	public void Add(int effectId, Coord target) {
		Effect e = new Effect();
		e.effectId = effectId;
		e.target = target;
		e.endTime = Time.time + EFFECT_SECONDS;
		effects.Add(e);
	}

	private void RemoveFinished() {
		effects.RemoveAll(e => e.endTime <= Time.time);
	}

	public bool IsBusy() {
		RemoveFinished();
		return effects.Count > 0;
	}

	public bool ExistsActiveEffectForTarget(Coord pos) {
		RemoveFinished();
		return effects.Exists(e => e.target.Equals(pos));
	}

	/// <summary>
	/// Drops every effect at once (hurry-up mode).
	/// </summary>
	public void Purge() {
		effects.Clear();
	}

	/// <summary>
	/// Effect ids with their targets, for the screen print.
	/// </summary>
	public List<KeyValuePair<int, Coord>> GetActive() {
		RemoveFinished();
		return effects.ConvertAll(e => new KeyValuePair<int, Coord>(e.effectId, e.target));
	}
}
