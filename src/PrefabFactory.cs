using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the sprites, texts, buttons, markers, the cursor and the tile grid, and keeps one
/// material per image from Resources/images.
/// </summary>
public class PrefabFactory : MonoBehaviour {
	public const string IMG_MAP_MARKER = "map_marker.png";

	private static Dictionary<string, Material> materials = new Dictionary<string, Material>();

	/// <summary>
	/// Image names may carry a leading '/' and the .png ending; the resource path has neither.
	/// </summary>
	public static Material LoadMaterial(string image) {
		if (string.IsNullOrEmpty(image)) {
			return null;
		}
		string key = image.TrimStart('/');
		Material m;
		if (!materials.TryGetValue(key, out m)) {
			string path = key.EndsWith(".png") ? key.Substring(0, key.Length - 4) : key;
			Texture2D tex = Resources.Load("images/" + path) as Texture2D;
			if (tex != null) {
				tex.name = key;
			}
			m = new Material(tex);
			m.name = key;
			materials[key] = m;
		}
		return m;
	}

	public Material GetMaterial(string name) {
		return LoadMaterial(name);
	}

	//----------------------------------------
	// screen space helpers shared by sprites and texts
	//----------------------------------------
	public static float GameWidth(SystemRegistry reg) {
		return (reg != null && reg.screenWidthGame > 0) ? reg.screenWidthGame : Screen.width;
	}

	public static float GameHeight(SystemRegistry reg) {
		return (reg != null && reg.screenHeightGame > 0) ? reg.screenHeightGame : Screen.height;
	}

	/// <summary>
	/// Elements of the scroll list camera move with its scroll position; all others stay put.
	/// </summary>
	public static float ToScreenY(Camera cam, float y) {
		ScrollListCamera scroll = cam == null ? null : cam.GetComponent<ScrollListCamera>();
		return scroll == null ? y : scroll.ToScreenY(y);
	}

	/// <summary>
	/// Whether a mouse position in pixels (origin bottom-left) lies in a screen-space rectangle.
	/// </summary>
	public static bool IsInside(Vector3 pos, float x, float y, float w, float h) {
		float sx = pos.x / Screen.width;
		float sy = 1f - pos.y / Screen.height;
		return sx >= x && sx <= x + w && sy >= y && sy <= y + h;
	}

	//----------------------------------------
	// sprites and texts
	//----------------------------------------
	public ScreenSprite CreateScreenSprite(SystemRegistry reg, Camera cam, int cols, int rows, string image, float scale) {
		ScreenSprite sprite = new GameObject(image).AddComponent<ScreenSprite>();
		sprite.Create(reg, cam, cols, rows, image, scale, 1, 1);
		return sprite;
	}

	public ScreenSprite CreateScreenSprite(SystemRegistry reg, Camera cam, int cols, int rows, string image) {
		return CreateScreenSprite(reg, cam, cols, rows, image, 1f);
	}

	public ScreenSprite CreateScreenSprite(SystemRegistry reg, Camera cam, string image) {
		return CreateScreenSprite(reg, cam, 1, 1, image, 1f);
	}

	/// <summary>
	/// One sprite covering tilesX x tilesY copies of the image; 0 counts as 1.
	/// </summary>
	public ScreenSprite CreateScreenSpriteTiled(SystemRegistry reg, Camera cam, string image, int tilesX, int tilesY) {
		ScreenSprite sprite = new GameObject(image).AddComponent<ScreenSprite>();
		sprite.Create(reg, cam, 1, 1, image, 1f, Mathf.Max(1, tilesX), Mathf.Max(1, tilesY));
		return sprite;
	}

	public ScreenSprite CreateMapMarker(SystemRegistry reg, Camera cam) {
		return CreateScreenSprite(reg, cam, 9, 1, IMG_MAP_MARKER, 1f);
	}

	public FontBasic CreateScreenFont(SystemRegistry reg, Camera cam, float scale) {
		FontBasic font = new GameObject("Text").AddComponent<FontBasic>();
		font.Init(reg, cam);
		font.scale = scale;
		return font;
	}

	public FontBasic CreateScreenFont(SystemRegistry reg, Camera cam) {
		return CreateScreenFont(reg, cam, 1f);
	}

	/// <summary>
	/// onScrollList is true for a button on the scroll list camera, false for one on the panel camera.
	/// </summary>
	public Button CreateButton(SystemRegistry reg, bool onScrollList) {
		Camera cam = onScrollList ? reg.cameraScroll : reg.game.orthoCamera;
		Button button = new GameObject("Button").AddComponent<Button>();
		button.Create(CreateScreenSprite(reg, cam, 1, 2, Button.IMG_BUTTON), CreateScreenFont(reg, cam));
		return button;
	}

	/// <summary>
	/// A labelled button on the panel camera, placed at x, y as a child of a panel.
	/// </summary>
	public Button CreateButton(SystemRegistry reg, Transform parent, string text, float x, float y) {
		Button button = CreateButton(reg, false);
		button.transform.parent = parent;
		button.name = "Button " + text;
		button.SetText(text);
		button.SetPosition(x, y, -1f);
		return button;
	}

	/// <summary>
	/// The tiled background that fills a full-screen panel.
	/// </summary>
	public ScreenSprite CreateBackground(SystemRegistry reg, Camera cam, Transform parent) {
		ScreenSprite background = CreateScreenSpriteTiled(reg, cam, "bg_tile_non_fight.png", 7, 5);
		background.transform.parent = parent;
		background.SetPosition(-0.005f, 0, 0);
		background.name = "Background";
		return background;
	}

	//----------------------------------------
	// battlefield
	//----------------------------------------
	/// <summary>
	/// tileSet names the tiles' look, which has no part in the rules.
	/// </summary>
	public TileGrid CreateTileGrid(SystemRegistry reg, int tileSet, int[,] grid) {
		return new TileGrid(reg, grid);
	}

	public GridCursor CreateCursor(SystemRegistry reg) {
		GridCursor cursor = new GameObject("Cursor").AddComponent<GridCursor>();
		cursor.Init(reg);
		return cursor;
	}
}
