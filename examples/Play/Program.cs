/*
 * Drives the game from a text console with no real screen or device. It sets the host values,
 * builds the scene, and turns each typed command into simulated mouse, touch, key or text input
 * spread over a number of frames. After each accepted command it steps frames until the printed
 * screen has stayed the same for STABLE_FRAMES frames with nothing busy, or until
 * MAX_FRAMES_PER_COMMAND is reached. It then prints the screen together with the sounds started
 * meanwhile. A failed command prints only its error and the prompt, so no frames run for it. The
 * loop ends on end of input, on "quit", or when the game asks to quit.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.IO;

/// <summary>
/// The start: sets up the host (screen, platform, data folder), builds the scene, runs the frame
/// loop and reads one command a line from standard input; after each command it runs frames until
/// the game is idle and prints the screen.
/// </summary>
public static class Program {
	/// <summary>
	/// 3600 frames, which is two minutes at the 30 frames a second that the wait and hold commands
	/// convert with.
	/// </summary>
	private const int MAX_FRAMES_PER_COMMAND = 30 * 120;
	/// <summary>
	/// Ten frames in a row, unchanged and idle, count as settled; see RunUntilIdle.
	/// </summary>
	private const int STABLE_FRAMES = 10;

	private static GameController gc;

	public static int Main(string[] args) {
		Application.platform = RuntimePlatform.Android;
		Application.persistentDataPath = "./save";
		string dropbox = null;
		// Arguments are read as name-value pairs, so an unknown name is skipped along with its
		// value, and a final name without a value is ignored.
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--platform") {
				// Enum.Parse needs the exact name of a RuntimePlatform member and throws on
				// anything else.
				Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1]);
			} else if (args[i] == "--data") {
				Application.persistentDataPath = args[i + 1];
			} else if (args[i] == "--dropbox") {
				dropbox = args[i + 1];
			}
		}
		// The data folder is made before the scene is built, so it exists from the first frame; an
		// existing folder is left as it is.
		Directory.CreateDirectory(Application.persistentDataPath);
		Application.dataPath = AppContext.BaseDirectory;
		Screen.width = Scene.GAME_WIDTH;
		Screen.height = Scene.GAME_HEIGHT;
		Input.SetMouse(new Vector3(0, 0, 0), false);

		gc = Scene.Build();
		if (dropbox != null) {
			// Set after Build, because the BoxitClient component is only created there.
			gc.boxitClient.baseUrl = dropbox;
		}
		// The start screen is settled and printed once before the first command is read.
		RunUntilIdle();
		Print();
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0) {
				continue;
			}
			if (line == "quit") {
				return 0;
			}
			string error = Run(line);
			if (error != null) {
				Console.WriteLine(error);
				Console.WriteLine(">");
				continue;
			}
			RunUntilIdle();
			if (Application.quitRequested) {
				Console.WriteLine("(the game has quit)");
				return 0;
			}
			Print();
		}
		return 0;
	}

	private static void Print() {
		// Passing true makes this the only render that takes the started sounds, so each print
		// lists the sounds since the previous print.
		Console.Write(ScreenPrint.Render(gc, true));
		Console.WriteLine(">");
	}

	private static float Arg(string[] a, int i) {
		return float.Parse(a[i], CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Screen space (origin top-left, 0..1) to pixels (origin bottom-left).
	/// </summary>
	private static Vector3 Pixel(float x, float y) {
		// Example with the 1024 by 768 screen: (0.5, 0.25) becomes (512, 576, 0).
		return new Vector3(x * Screen.width, (1f - y) * Screen.height, 0f);
	}

	private static void Frames(int n) {
		// Stops early once the game asks to quit, so a long wait never steps past the quit.
		for (int i = 0; i < n && !Application.quitRequested; i++) {
			FrameLoop.Step();
		}
	}

	private static void Press(Vector3 pos, int heldFrames) {
		Input.SetMouse(pos, true);
		Frames(heldFrames);
		// The release gets a frame of its own, so the game sees the button go up at the same spot.
		Input.SetMouse(pos, false);
		Frames(1);
	}

	private static Vector3 CellPixel(int c, int r) {
		SystemRegistry reg = ScreenPrint.GetRegistry(gc);
		// The tile's world position is projected through the main camera, so the press lands on
		// the tile however the battlefield is scrolled or zoomed.
		return Camera.main.WorldToScreenPoint(reg.tileGrid.GetWorldPosition(c, r));
	}

	/// <summary>
	/// Runs one command; returns an error text, or null when the command ran.
	/// </summary>
	private static string Run(string line) {
		// The line is already trimmed and not empty, so a[0] always exists; a missing or
		// unparsable argument throws below and becomes "bad command".
		string[] a = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		try {
			switch (a[0]) {
				case "tap":
					Press(Pixel(Arg(a, 1), Arg(a, 2)), 1);
					return null;
				case "hold":
					// Held for LONG_TAP_TIMER plus 0.2 seconds at 30 frames a second, so the press
					// outlasts the long-tap threshold; the cast truncates the frame count.
					Press(Pixel(Arg(a, 1), Arg(a, 2)), (int)((GameConfiguration.LONG_TAP_TIMER + 0.2f) * 30));
					return null;
				case "cell":
					Press(CellPixel(int.Parse(a[1]), int.Parse(a[2])), 1);
					return null;
				case "holdcell":
					Press(CellPixel(int.Parse(a[1]), int.Parse(a[2])), (int)((GameConfiguration.LONG_TAP_TIMER + 0.2f) * 30));
					return null;
				case "drag":
					Vector3 from = Pixel(Arg(a, 1), Arg(a, 2));
					Vector3 to = Pixel(Arg(a, 3), Arg(a, 4));
					Input.SetMouse(from, true);
					Frames(1);
					// Ten equal moves with the button down; the tenth puts the pointer exactly on
					// the end point, where it is then released.
					for (int i = 1; i <= 10; i++) {
						Input.SetMouse(from + (to - from) * (i / 10f), true);
						Frames(1);
					}
					Input.SetMouse(to, false);
					Frames(1);
					return null;
				case "wheel":
					// Example: "wheel -3" sets the axis to -1 for three frames, and "wheel 0" runs
					// no frames; a fraction is truncated toward zero.
					int steps = (int)Arg(a, 1);
					Input.SetAxis("Mouse ScrollWheel", Math.Sign(steps));
					Frames(Math.Abs(steps));
					Input.SetAxis("Mouse ScrollWheel", 0f);
					return null;
				case "pinch":
					Pinch(Arg(a, 1));
					return null;
				case "back":
					Input.SetKey(KeyCode.Escape, true);
					Frames(1);
					Input.SetKey(KeyCode.Escape, false);
					return null;
				case "wait":
					// Seconds become frames at 30 a second, truncated: "wait 0.5" runs 15 frames.
					Frames((int)(Arg(a, 1) * 30));
					return null;
				case "type":
					if (UnityEngine.UI.InputField.focused == null) {
						return "no input field has the focus";
					}
					// The text is everything after the first space of the trimmed line, so inner
					// spaces are kept; a literal \b in it becomes a backspace character.
					UnityEngine.UI.InputField.focused.Type(line.Substring(line.IndexOf(' ') + 1).Replace("\\b", "\b"));
					return null;
				case "pause":
					FrameLoop.Pause(true);
					return null;
				case "resume":
					FrameLoop.Pause(false);
					return null;
			}
		} catch (Exception e) {
			return "bad command: " + e.Message;
		}
		// Reached only when the first word matches no case.
		return "unknown command: " + a[0] + " (tap X Y, hold X Y, cell C R, holdcell C R, drag X1 Y1 X2 Y2, wheel N, pinch F, back, wait S, type TEXT, pause, resume, quit)";
	}

	/// <summary>
	/// Two fingers around the screen centre move apart (F above 1) or together over ten frames.
	/// </summary>
	private static void Pinch(float factor) {
		Vector2 centre = new Vector2(Screen.width * 0.4f, Screen.height * 0.5f);
		float start = 60f;
		float prev = start;
		for (int i = 1; i <= 10; i++) {
			// Each finger sits d pixels from the centre. With F at 2, d goes 66, 72 and so on up
			// to 120 on the tenth frame; with F at 0.5 it shrinks to 30.
			float d = start * (1f + (factor - 1f) * i / 10f);
			Touch t0 = new Touch();
			t0.position = centre + new Vector2(d, 0);
			// The two deltas are equal and opposite, both the change of d since the last frame,
			// and every touch is reported as Moved.
			t0.deltaPosition = new Vector2(d - prev, 0);
			t0.phase = TouchPhase.Moved;
			Touch t1 = new Touch();
			t1.position = centre - new Vector2(d, 0);
			t1.deltaPosition = new Vector2(prev - d, 0);
			t1.phase = TouchPhase.Moved;
			t1.fingerId = 1;
			Input.SetTouches(t0, t1);
			Frames(1);
			prev = d;
		}
		// An empty touch list for one frame ends the gesture.
		Input.SetTouches();
		Frames(1);
	}

	private static bool IsBusy() {
		SystemRegistry reg = ScreenPrint.GetRegistry(gc);
		// While there is no registry or no game yet, the game counts as not busy, so settling
		// depends on the screen text alone.
		return reg != null && reg.game != null && (reg.game.isBusy || reg.camera.IsPanningActive());
	}

	/// <summary>
	/// Idle: the printed screen has not changed for a number of frames and the game is not busy.
	/// </summary>
	private static void RunUntilIdle() {
		string last = null;
		int stable = 0;
		// When the cap is reached the method returns without a message, and the screen is printed
		// as it stands.
		for (int i = 0; i < MAX_FRAMES_PER_COMMAND && !Application.quitRequested; i++) {
			FrameLoop.Step();
			string now = ScreenPrint.Render(gc, false);
			// Any change or busy frame resets the count. The first frame never counts because last
			// is still null, so settling takes at least eleven frames.
			stable = (now == last && !IsBusy()) ? stable + 1 : 0;
			last = now;
			if (stable >= STABLE_FRAMES) {
				return;
			}
		}
	}
}
