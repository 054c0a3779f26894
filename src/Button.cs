using UnityEngine;

/// <summary>
/// A labelled button: a sprite with a text centred on it.
/// </summary>
public class Button : MonoBehaviour {
	public const string IMG_BUTTON = "btn_small.png";
	private static readonly int[] FRAME_COLOR = { 0 };
	private static readonly int[] FRAME_BLACK_AND_WHITE = { 1 };

	private ScreenSprite sprite;
	private FontBasic font;

	/// <summary>
	/// Used by the PrefabFactory to build the sprite and the label.
	/// </summary>
	public void Create(ScreenSprite sprite, FontBasic font) {
		this.sprite = sprite;
		this.font = font;
		sprite.transform.parent = transform;
		font.transform.parent = transform;
		sprite.SetFrameSequence(FRAME_COLOR);
	}

	public void SetStateBlackAndWhite() {
		sprite.SetFrameSequence(FRAME_BLACK_AND_WHITE);
		font.SetColorMaterial(GameConfiguration.COLOR_BLACK);
	}

	public void SetText(string text) {
		font.SetText(text);
		SetPosition(sprite.GetX(), sprite.GetY(), sprite.GetZ());
	}

	public void SetPosition(float x, float y, float z) {
		sprite.SetPosition(x, y, z);
		font.SetPosition(x + (sprite.GetWidthInScreenSpace() - font.GetWidthInScreenSpace()) / 2f,
			y + (sprite.GetHeightInScreenSpace() - font.GetHeightInScreenSpace()) / 2f, z - 0.1f);
	}

	public bool HitTest(Vector3 pos) {
		return sprite.HitTest(pos);
	}
}
