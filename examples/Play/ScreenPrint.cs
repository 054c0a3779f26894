using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

/// <summary>
/// Prints the screen as text: every active text and sprite in screen space (x and y from 0 to 1,
/// origin top-left) from top to bottom, the battlefield grid while it is shown, and the music and
/// sounds started.
/// </summary>
public static class ScreenPrint {
	private static readonly string[] COLORS = { "white", "blue", "red", "text", "black", "grey", "green", "purple", "dark grey", "hud", "light purple", "orange" };

	public static SystemRegistry GetRegistry(GameController gc) {
		FieldInfo f = typeof(GameController).GetField("mReg", BindingFlags.Instance | BindingFlags.NonPublic);
		return (SystemRegistry)f.GetValue(gc);
	}

	private static string F(float v) {
		return v.ToString("0.000", CultureInfo.InvariantCulture);
	}

	private static bool IsShown(Camera cam, float y, float h) {
		if (cam == null) {
			return true;
		}
		if (!cam.gameObject.activeInHierarchy) {
			return false;
		}
		ScrollListCamera scroll = cam.GetComponent<ScrollListCamera>();
		return scroll == null || scroll.IsVisible(y, h);
	}

	private static string ColorName(int color) {
		return color >= 0 && color < COLORS.Length ? COLORS[color] : "color " + color;
	}

	public static string Render(GameController gc, bool withSounds) {
		List<KeyValuePair<float, string>> rows = new List<KeyValuePair<float, string>>();
		foreach (GameObject go in GameObject.GetAll()) {
			if (!go.activeInHierarchy) {
				continue;
			}
			ScreenSprite sprite = go.GetComponent<ScreenSprite>();
			if (sprite != null && IsShown(sprite.GetCamera(), sprite.GetY(), sprite.GetHeightInScreenSpace())) {
				int[] seq = sprite.GetFrameSequence();
				string frame = seq.Length == 1 ? "frame " + sprite.GetFrame() : "frames " + string.Join(",", seq);
				float h = sprite.GetHeightInScreenSpace() * sprite.GetFillRate();
				string name = go.name == sprite.imageName ? string.Empty : " \"" + go.name + "\"";
				rows.Add(Row(sprite.GetX(), sprite.GetScreenY(), sprite.GetWidthInScreenSpace(), h,
					"sprite " + sprite.imageName + " " + frame + name));
			}
			UnityEngine.UI.Text uiText = go.GetComponent<UnityEngine.UI.Text>();
			if (uiText != null) {
				rows.Add(Row(uiText.rect, "text \"" + uiText.text + "\""));
			}
			UnityEngine.UI.InputField input = go.GetComponent<UnityEngine.UI.InputField>();
			if (input != null) {
				rows.Add(Row(input.rect, "input \"" + input.text + "\"" + (input.isFocused ? " focused" : "")));
			}
			UnityEngine.UI.Button button = go.GetComponent<UnityEngine.UI.Button>();
			if (button != null) {
				rows.Add(Row(button.rect, "button \"" + go.name + "\""));
			}
			FontBasic font = go.GetComponent<FontBasic>();
			if (font != null && IsShown(font.GetCamera(), font.GetY(), font.GetHeightInScreenSpace())) {
				string text = string.Join(" / ", font.GetShownLines());
				if (text.Length > 0) {
					rows.Add(Row(font.GetX(), font.GetScreenY(), font.GetWidthInScreenSpace(), font.GetHeightInScreenSpace(),
						"text \"" + text + "\" " + ColorName(font.color)));
				}
			}
		}
		rows.Sort((a, b) => a.Key.CompareTo(b.Key));
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<float, string> row in rows) {
			sb.Append(row.Value).Append('\n');
		}
		SystemRegistry reg = GetRegistry(gc);
		if (reg != null && reg.mgrSound != null) {
			string music = reg.mgrSound.GetMusicPlaying();
			sb.Append("music: ").Append(music == null ? "none" : music).Append('\n');
			List<int> sounds = withSounds ? reg.mgrSound.TakeSoundsStarted() : new List<int>();
			if (sounds.Count > 0) {
				sb.Append("sounds: ").Append(string.Join(", ", sounds)).Append('\n');
			}
		}
		return sb.ToString();
	}

	private static KeyValuePair<float, string> Row(Rect r, string what) {
		return Row(r.x, r.y, r.width, r.height, what);
	}

	private static KeyValuePair<float, string> Row(float x, float y, float w, float h, string what) {
		return new KeyValuePair<float, string>(y * 10f + x * 0.001f,
			"y=" + F(y) + " x=" + F(x) + " w=" + F(w) + " h=" + F(h) + "  " + what);
	}
}
