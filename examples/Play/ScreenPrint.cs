/*
 * Turns the current state of the game into a text snapshot for the console. Render walks every
 * active object and makes one row for each visible sprite, font, UI text, input field and button,
 * giving its position and size in screen space. It sorts the rows top to bottom and left to right.
 * It then adds the battlefield grid with its legend while the battlefield and cursor are active,
 * and finally the music and, when asked, the started sounds. Program renders without sounds while
 * it waits for the game to settle and compares those texts; it renders with sounds once for each
 * printed screen.
 */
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
	/// <summary>
	/// Indexed by a font's color value; any value outside 0 to 11 prints as "color N".
	/// </summary>
	private static readonly string[] COLORS = { "white", "blue", "red", "text", "black", "grey", "green", "purple", "dark grey", "hud", "light purple", "orange" };

	public static SystemRegistry GetRegistry(GameController gc) {
		// The registry is a non-public field of GameController, so it is read through reflection
		// on every call.
		FieldInfo f = typeof(GameController).GetField("mReg", BindingFlags.Instance | BindingFlags.NonPublic);
		return (SystemRegistry)f.GetValue(gc);
	}

	private static string F(float v) {
		// Three decimals with a dot in any culture: 0.5 prints as 0.500.
		return v.ToString("0.000", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// No camera counts as shown, and an inactive camera hides everything drawn through it. A
	/// scroll-list camera shows only what its IsVisible accepts for the given y and height.
	/// </summary>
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
				// A sprite with a one-entry sequence prints its current frame; otherwise the whole
				// sequence is printed, for example "frames 0,1,2".
				string frame = seq.Length == 1 ? "frame " + sprite.GetFrame() : "frames " + string.Join(",", seq);
				// The height is scaled by the fill rate, so a sprite filled to half prints half
				// its height.
				float h = sprite.GetHeightInScreenSpace() * sprite.GetFillRate();
				// Objects whose name ends in .png print without a name.
				string name = go.name.EndsWith(".png") ? string.Empty : " \"" + go.name + "\"";
				rows.Add(Row(sprite.GetX(), sprite.GetScreenY(), sprite.GetWidthInScreenSpace(), h,
					"sprite " + sprite.imageName + " " + frame + name));
			}
			UnityEngine.UI.Text uiText = go.GetComponent<UnityEngine.UI.Text>();
			if (uiText != null) {
				// UI texts, input fields and buttons print whenever they are active, with no
				// camera check.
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
				// Shown lines are joined with " / "; a font with no text adds no row.
				string text = string.Join(" / ", font.GetShownLines());
				if (text.Length > 0) {
					rows.Add(Row(font.GetX(), font.GetScreenY(), font.GetWidthInScreenSpace(), font.GetHeightInScreenSpace(),
						"text \"" + text + "\" " + ColorName(font.color)));
				}
			}
		}
		// Sorting by the key from Row orders rows top to bottom and, on the same y, left to right.
		// List.Sort is not stable, so rows with equal keys may come in either order.
		rows.Sort((a, b) => a.Key.CompareTo(b.Key));
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<float, string> row in rows) {
			sb.Append(row.Value).Append('\n');
		}
		SystemRegistry reg = GetRegistry(gc);
		// The grid is printed only while both the battlefield object and the cursor are active.
		if (reg != null && reg.battlefield != null && reg.battlefield.activeSelf && reg.cursor.gameObject.activeSelf) {
			RenderBattlefield(reg, sb);
		}
		if (reg != null && reg.mgrSound != null) {
			string music = reg.mgrSound.GetMusicPlaying();
			sb.Append("music: ").Append(music == null ? "none" : music).Append('\n');
			// Only a render with sounds calls TakeSoundsStarted; the settling renders leave the
			// sounds for the next print.
			List<int> sounds = withSounds ? reg.mgrSound.TakeSoundsStarted() : new List<int>();
			if (sounds.Count > 0) {
				sb.Append("sounds: ").Append(string.Join(", ", sounds)).Append('\n');
			}
		}
		return sb.ToString();
	}

	private static char Letter(int i) {
		// Indexes 0 to 25 give A to Z, and 26 onward give a, b and so on: index 27 prints as b.
		return (char)(i < 26 ? 'A' + i : 'a' + i - 26);
	}

	/// <summary>
	/// The battlefield grid, three characters a tile: '[' at the cursor; what stands there (the
	/// unit's letter from the legend, or 1 2 3 an ally, enemy or neutral outpost, '|' a pillar, '$' a
	/// treasure chest, '.' walkable, '#' blocked); the mark: '*' affected area, '+' movement range,
	/// 'x' attack range, ':' and '-' both greyed out.
	/// </summary>
	private static void RenderBattlefield(SystemRegistry reg, StringBuilder sb) {
		TileGrid grid = reg.tileGrid;
		GridCursor cursor = reg.cursor;
		sb.Append("battlefield ").Append(grid.GetColsCount()).Append('x').Append(grid.GetRowsCount()).Append(", turn ").Append(reg.sm.GetTurnNo())
			.Append(reg.game.IsUserTurn() ? ", your turn" : ", computer's turn").Append(", cursor ").Append(cursor.GetX()).Append(',').Append(cursor.GetY())
			.Append(' ').Append(cursor.GetMode()).Append(cursor.GetText().Length > 0 ? " \"" + cursor.GetText() + "\"" : "").Append('\n');
		// The bounds start inverted, so with no tile in view the range prints as columns 99-0.
		int c0 = 99, c1 = 0, r0 = 99, r1 = 0;
		Rect view = Camera.main.rect;
		for (int c = 1; c <= grid.GetColsCount(); c++) {
			for (int r = 1; r <= grid.GetRowsCount(); r++) {
				Vector3 p = Camera.main.WorldToScreenPoint(grid.GetWorldPosition(c, r));
				// A tile counts as in view when its projected position lies inside the main
				// camera's viewport in pixels.
				if (p.x >= view.x * Screen.width && p.x <= view.xMax * Screen.width && p.y >= view.y * Screen.height && p.y <= view.yMax * Screen.height) {
					c0 = Math.Min(c0, c);
					c1 = Math.Max(c1, c);
					r0 = Math.Min(r0, r);
					r1 = Math.Max(r1, r);
				}
			}
		}
		// The distance is the negated z of the camera's position.
		sb.Append("camera distance ").Append(F(-Camera.main.transform.position.z)).Append(", tiles in view: columns ").Append(c0).Append('-').Append(c1)
			.Append(", rows ").Append(r0).Append('-').Append(r1).Append('\n').Append("   ");
		// Columns and rows are numbered from 1, each three characters wide to line up with the
		// tile cells below.
		for (int c = 1; c <= grid.GetColsCount(); c++) {
			sb.Append(c.ToString().PadLeft(3));
		}
		sb.Append('\n');
		for (int r = 1; r <= grid.GetRowsCount(); r++) {
			sb.Append(r.ToString().PadLeft(3));
			for (int c = 1; c <= grid.GetColsCount(); c++) {
				Coord pos = new Coord(c, r);
				Char chr = reg.charList.Get(pos);
				Obj obj = reg.objList.Get(c, r);
				// A unit takes precedence over an object on the same tile. An object's type picks
				// a character from "?123|$", so type 0 prints '?'.
				char what = chr != null ? Letter(IndexOf(reg, chr)) : obj != null ? "?123|$"[obj.GetType()] : grid.IsWalkable(c, r) ? '.' : '#';
				// The affected area wins over movement range, and movement range wins over attack
				// range.
				char mark = reg.affectedAreaTiles.Contains(pos) ? '*' : reg.rangeTilesMov.Contains(pos) ? (reg.mat.flagGreyedOut ? ':' : '+')
					: reg.rangeTilesSPMAttack.Contains(pos) ? (reg.mat.flagGreyedOut ? '-' : 'x') : ' ';
				// The bracket is left out while the cursor is invisible.
				sb.Append(!cursor.IsInvisible() && cursor.GetX() == c && cursor.GetY() == r ? '[' : ' ').Append(what).Append(mark);
			}
			sb.Append('\n');
		}
		// The legend lists units in list order, the same order IndexOf uses to give them their
		// letters in the grid.
		for (int i = 0; i < reg.charList.GetSize(); i++) {
			Char chr = reg.charList.GetChar(i);
			sb.Append(Letter(i)).Append(' ').Append(chr.GetDisplayName()).Append(" (").Append(chr.GetFirstName()).Append(") ")
				.Append(chr.IsAlly() ? "ally" : chr.IsEnemy() ? "enemy" : "neutral").Append(' ').Append(chr.GetSpec().className).Append(" Lv").Append(chr.GetLvl())
				.Append(" HP ").Append(chr.GetHP()).Append('/').Append(chr.GetMaxHP()).Append(" at ").Append(chr.GetX()).Append(',').Append(chr.GetY())
				.Append(chr.HasFinishedTurn() ? " finished" : "").Append(chr.IsWalking() ? " walking" : "").Append('\n');
		}
		foreach (KeyValuePair<int, Coord> e in reg.effects.GetActive()) {
			sb.Append("effect ").Append(e.Key).Append(" at ").Append(e.Value.GetX()).Append(',').Append(e.Value.GetY()).Append('\n');
		}
	}

	private static int IndexOf(SystemRegistry reg, Char chr) {
		for (int i = 0; i < reg.charList.GetSize(); i++) {
			if (reg.charList.GetChar(i) == chr) {
				return i;
			}
		}
		// A unit not found in the list gets index 0 and so prints as A.
		return 0;
	}

	private static KeyValuePair<float, string> Row(Rect r, string what) {
		return Row(r.x, r.y, r.width, r.height, what);
	}

	private static KeyValuePair<float, string> Row(float x, float y, float w, float h, string what) {
		// y dominates the key: y 0.2 with x 0.9 gives 2.0009, which sorts before y 0.21 with x 0
		// at 2.1.
		return new KeyValuePair<float, string>(y * 10f + x * 0.001f,
			"y=" + F(y) + " x=" + F(x) + " w=" + F(w) + " h=" + F(h) + "  " + what);
	}
}
