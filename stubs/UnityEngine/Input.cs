// Stand-in for the Unity engine: Input (set by the host, read by the game), Screen and Application.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum TouchPhase { Moved }

	public enum KeyCode
	{
		Escape,
	}

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int fingerId;
	}

	public static class Input
	{
		private static Vector3 mouse;
		private static bool mouseHeld;
		private static bool mouseWasHeld;
		private static bool mouseDown;
		private static bool mouseUp;
		private static Touch[] touches = new Touch[0];
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

		// Game-facing.

		public static Vector3 mousePosition { get { return mouse; } }
		/// <summary>
		/// Buttons other than 0 always read as up here, while Unity reports them.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		/// <summary>
		/// An axis that was never set gives 0 here, while Unity throws an ArgumentException for an
		/// axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float value) ? value : 0f; }
		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }

		// Host-facing: set before FrameLoop.Step; values stay until changed.

		public static void SetMouse(Vector3 position, bool buttonDown)
		{
			mouse = position;
			mouseHeld = buttonDown;
		}

		public static void SetTouches(params Touch[] newTouches) { touches = newTouches ?? new Touch[0]; }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
				keysHeld.Add(key);
			else
				keysHeld.Remove(key);
		}

		/// <summary>Derives this frame's down/up edges from the previous frame's state.</summary>
		internal static void BeginFrame()
		{
			mouseDown = mouseHeld && !mouseWasHeld;
			mouseUp = !mouseHeld && mouseWasHeld;
			mouseWasHeld = mouseHeld;
		}

		internal static void Reset()
		{
			mouse = Vector3.zero;
			mouseHeld = mouseWasHeld = mouseDown = mouseUp = false;
			touches = new Touch[0];
			axes.Clear();
			keysHeld.Clear();
		}
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WP8Player }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string persistentDataPath = "./save";
		public static string dataPath = Directory.GetCurrentDirectory();
		/// <summary>Set by Quit(); the host ends its loop when it sees it.</summary>
		public static bool quitRequested;

		public static void Quit() { quitRequested = true; }
	}
}
