/*
 * Drives whole game sessions through PlaySession. Each test taps on-screen elements by a piece of
 * their text and asserts on the text dump in Screen. The tests cover the main menu, the options
 * and how they are stored, the music volume and the back-key exit dialog. Sessions that share a
 * data directory see what earlier sessions wrote there.
 */
using System.IO;
using Xunit;

public class FoundationTests {
	[Fact]
	public void StartShowsTheMainMenu() {
		using (PlaySession s = new PlaySession()) {
			Assert.Contains("sprite l", s.Screen);
			Assert.Contains("text \"v2.3.8 Free Version\"", s.Screen);
			Assert.Contains("star_twinkle.png", s.Screen);
			foreach (string item in new[] { "New Campaign", "Load Game", "Highscore", "Highscore 2", "Options" }) {
				Assert.Contains("text \"" + item + "\"", s.Screen);
			}
			// A first start has nothing to continue, so the menu must not offer Continue.
			Assert.DoesNotContain("text \"Continue\"", s.Screen);
			Assert.Contains("music: game_music_dialog.mp3 (volume 60)", s.Screen);
		}
	}

	[Fact]
	public void OptionsChangeAndAreKeptForTheNextStart() {
		// Both sessions use this directory, so the second start reads the Options file that the
		// first one wrote.
		string data = PlaySession.NewDataDir();
		// IPhonePlayer is passed because the Cloud option only appears on that platform.
		using (PlaySession s = new PlaySession(data, "IPhonePlayer")) {
			s.Tap("text \"Options\"");
			// Each tap moves an option to its next value; music steps by 10, from 60 to 70.
			s.Tap("text \"Music - 60%\"");
			Assert.Contains("music: game_music_dialog.mp3 (volume 70)", s.Screen);
			s.Tap("text \"Sound - On\"");
			s.Tap("text \"Difficulty - 3 Bishop\"");
			Assert.Contains("Player units limited to 24.", s.Screen);
			s.Tap("text \"Friendly Fire - Off\"");
			Assert.Contains("text \"Friendly Fire - Offense\"", s.Screen);
			s.Tap("text \"Cloud - iCloud\"");
			s.Tap("text \"Portraits - Off\"");
			s.Tap("text \"Pinch Zoom - 3 Default\"");
			s.Tap("text \"Blocking buddies - On\"");
			s.Tap("text \"Scum Loading - Off\"");
			s.Tap("sprite img_options.png");
			Assert.Contains("text \"New Campaign\"", s.Screen);
		}
		Assert.True(File.Exists(Path.Combine(data, "Options")));
		using (PlaySession s = new PlaySession(data, "IPhonePlayer")) {
			Assert.Contains("music: game_music_dialog.mp3 (volume 70)", s.Screen);
			s.Tap("text \"Options\"");
			foreach (string label in new[] { "Sound - Off", "Difficulty - 4 Rook", "Friendly Fire - Offense", "Cloud - Dropbox", "Portraits - On", "Pinch Zoom - 4 Faster", "Blocking buddies - Off", "Scum Loading - On" }) {
				Assert.Contains("text \"" + label + "\"", s.Screen);
			}
		}
	}

	[Fact]
	public void MusicOffStopsTheMusicAndTheCloudOptionIsIPhoneOnly() {
		using (PlaySession s = new PlaySession()) {
			s.Tap("text \"Options\"");
			Assert.DoesNotContain("Cloud -", s.Screen);
			// Five taps from 60 give 70, 80, 90, 100 and then Off; one more tap wraps round to 10.
			for (int i = 0; i < 5; i++) {
				s.Tap("text \"Music - ");
			}
			Assert.Contains("text \"Music - Off\"", s.Screen);
			Assert.Contains("music: none", s.Screen);
			s.Tap("text \"Music - Off\"");
			Assert.Contains("music: game_music_dialog.mp3 (volume 10)", s.Screen);
		}
	}

	[Fact]
	public void BackKeyAsksBeforeTheGameEnds() {
		using (PlaySession s = new PlaySession()) {
			s.Send("back");
			Assert.Contains("Exit the game?", s.Screen);
			s.Tap("sprite dlg_no.png");
			Assert.DoesNotContain("Exit the game?", s.Screen);
			s.Send("back");
			Assert.Contains("Exit the game?", s.Screen);
			s.Tap("sprite dlg_yes.png");
			Assert.Equal(0, s.WaitForExit());
		}
	}
}
