using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A text in screen space, drawn in a fixed-width font. '^' and line breaks start a new line; a
/// maximum width wraps the text at word boundaries.
/// </summary>
public class FontBasic : MonoBehaviour {
	public const float GLYPH_WIDTH = 10f;	// pixels at scale 1
	public const float GLYPH_HEIGHT = 20f;
	private const int CHARS_PER_FRAME = 2;

	public float scale = 1f;
	public int color;

	protected SystemRegistry mReg;
	protected Camera cam;
	private string text = string.Empty;
	private List<string> lines = new List<string>();
	private float maxWidth;
	private float lineSpacing;
	private float x;
	private float y;
	private float z;
	private bool flagCharByChar;
	private int visibleChars;

	public void Init(SystemRegistry reg, Camera cam) {
		this.mReg = reg;
		this.cam = cam;
	}

	public Camera GetCamera() {
		return cam;
	}

	public void SetColorMaterial(int color) {
		this.color = color;
	}

	//----------------------------------------
	// text
	//----------------------------------------
	public void SetText(string text) {
		SetText(text, 0f, 0f);
	}

	/// <summary>
	/// maxWidth is in screen space (0 = no wrapping); lineSpacing is added between lines.
	/// </summary>
	public void SetText(string text, float maxWidth, float lineSpacing) {
		this.text = text == null ? string.Empty : text;
		this.maxWidth = maxWidth;
		this.lineSpacing = lineSpacing;
		flagCharByChar = false;
		BuildLines();
	}

	public void SetTextForCharByCharDisplay(string text, float maxWidth, float lineSpacing) {
		SetText(text, maxWidth, lineSpacing);
		flagCharByChar = true;
		visibleChars = 0;
	}

	public void FlushCharByCharText() {
		visibleChars = this.text.Length;
	}

	public void SwitchOffCharByCharDisplay() {
		flagCharByChar = false;
	}

	/// <summary>
	/// True while a char-by-char text is still being revealed.
	/// </summary>
	public bool IsBusy() {
		return flagCharByChar && visibleChars < text.Length;
	}

	public string GetText() {
		return text;
	}

	/// <summary>
	/// The lines as they stand on the screen now, with a char-by-char text cut at what is revealed.
	/// </summary>
	public List<string> GetShownLines() {
		if (!flagCharByChar || visibleChars >= text.Length) {
			return lines;
		}
		List<string> shown = new List<string>();
		int left = visibleChars;
		foreach (string line in lines) {
			if (left <= 0) {
				break;
			}
			shown.Add(line.Length <= left ? line : line.Substring(0, left));
			left -= line.Length + 1;
		}
		return shown;
	}

	private void Update() {
		if (flagCharByChar && visibleChars < text.Length) {
			visibleChars += CHARS_PER_FRAME;
		}
	}

	private float GlyphWidth() {
		return GLYPH_WIDTH * scale * GameConfiguration.GLOBAL_FONT_BASIC_SCALE / PrefabFactory.GameWidth(mReg);
	}

	private float GlyphHeight() {
		return GLYPH_HEIGHT * scale * GameConfiguration.GLOBAL_FONT_BASIC_SCALE / PrefabFactory.GameHeight(mReg);
	}

	private void BuildLines() {
		lines.Clear();
		int maxChars = maxWidth > 0 ? Mathf.Max(1, (int)(maxWidth / GlyphWidth())) : int.MaxValue;
		foreach (string paragraph in text.Replace("\r", string.Empty).Replace('^', '\n').Split('\n')) {
			string line = string.Empty;
			foreach (string word in paragraph.Split(' ')) {
				if (line.Length > 0 && line.Length + 1 + word.Length > maxChars) {
					lines.Add(line);
					line = word;
				} else {
					line = line.Length > 0 ? line + " " + word : word;
				}
			}
			lines.Add(line);
		}
	}

	//----------------------------------------
	// position and size in screen space
	//----------------------------------------
	public void SetPosition(float x, float y, float z) {
		this.x = x;
		this.y = y;
		this.z = z;
	}

	public float GetX() {
		return x;
	}

	public float GetY() {
		return y;
	}

	public float GetScreenY() {
		return PrefabFactory.ToScreenY(cam, y);
	}

	public float GetWidthInScreenSpace() {
		int longest = 0;
		foreach (string line in lines) {
			longest = Mathf.Max(longest, line.Length);
		}
		return longest * GlyphWidth();
	}

	public float GetHeightInScreenSpace() {
		return lines.Count * GlyphHeight() + (lines.Count - 1) * lineSpacing;
	}

	public float GetCenterX() {
		return (1f - GetWidthInScreenSpace()) / 2f;
	}

	public float GetCenterY() {
		return (1f - GetHeightInScreenSpace()) / 2f;
	}

	public bool HitTest(Vector3 pos) {
		return PrefabFactory.IsInside(pos, x, GetScreenY(), GetWidthInScreenSpace(), GetHeightInScreenSpace());
	}

	public void SetActive(bool flag) {
		gameObject.SetActive(flag);
	}

	public void Destroy() {
		Object.Destroy(gameObject);
	}
}
