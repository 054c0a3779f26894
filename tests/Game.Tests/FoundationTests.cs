using Xunit;

public class FoundationTests {
	[Fact]
	public void StartShowsTheMainMenu() {
		using (PlaySession s = new PlaySession()) {
			Assert.Contains("sprite l", s.Screen);
			Assert.Contains("text \"v2.3.8 Free Version\"", s.Screen);
			Assert.Contains("star_twinkle.png", s.Screen);
			Assert.Contains("text \"New Campaign\"", s.Screen);
			Assert.Contains("text \"Load Game\"", s.Screen);
			Assert.Contains("text \"Options\"", s.Screen);
			Assert.Contains("text \"Highscore\"", s.Screen);
			Assert.Contains("text \"Highscore 2\"", s.Screen);
			Assert.DoesNotContain("text \"Continue\"", s.Screen);
			Assert.Contains("music: game_music_dialog.mp3 (volume 60)", s.Screen);
		}
	}
}
