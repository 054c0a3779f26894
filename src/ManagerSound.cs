using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the game music and the sound effects. There are no audio files here: the manager keeps
/// the clip it plays and the sounds it started, and the host prints them.
/// </summary>
public class ManagerSound : MonoBehaviour {
	private string activeMusic = GameConfiguration.SOUND_GAME_MUSIC_DIALOG;
	private string playingMusic;
	private int volume = GameOptions.musicVol;
	private List<int> soundsStarted = new List<int>();

	public void SetActiveDialogMusic() {
		activeMusic = GameConfiguration.SOUND_GAME_MUSIC_DIALOG;
	}

	/// <summary>
	/// Battle music alternates between the two battle tracks by scenario id.
	/// </summary>
	public void SetActiveBattleMusic(int scenId) {
		activeMusic = scenId % 2 == 0 ? GameConfiguration.SOUND_GAME_MUSIC_BATTLE1 : GameConfiguration.SOUND_GAME_MUSIC_BATTLE2;
	}

	public void PlayGameMusic() {
		if (GameOptions.musicVol > 0) {
			volume = GameOptions.musicVol;
			playingMusic = activeMusic;
		}
	}

	public void StopGameMusic() {
		playingMusic = null;
	}

	public void SetVolumeMusic(int vol) {
		volume = vol;
	}

	/// <summary>
	/// Switches from the battle music back to the dialog music.
	/// </summary>
	public void FadeToDialogMusic() {
		SetActiveDialogMusic();
		if (playingMusic != null) {
			PlayGameMusic();
		}
	}

	public void PlaySound(int id) {
		if (GameOptions.flagSound) {
			soundsStarted.Add(id);
		}
	}

	/// <summary>
	/// The music clip playing now with its volume, or null when none plays.
	/// </summary>
	public string GetMusicPlaying() {
		return playingMusic == null ? null : playingMusic.TrimStart('/') + " (volume " + volume + ")";
	}

	/// <summary>
	/// The ids of the sounds started since the last call.
	/// </summary>
	public List<int> TakeSoundsStarted() {
		List<int> started = soundsStarted;
		soundsStarted = new List<int>();
		return started;
	}
}
