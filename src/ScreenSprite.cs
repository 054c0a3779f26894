using UnityEngine;

/// <summary>
/// A 2D image placed in screen space: x and y from 0 to 1, origin top-left. The image is a sheet
/// of cols x rows frames; the frame shown follows the frame sequence.
/// </summary>
public class ScreenSprite : MonoBehaviour {
	// set in the scene for sprites that are not built by the PrefabFactory
	public string imageName = string.Empty;
	public int cols = 1;
	public int rows = 1;
	public float scale = 1f;

	protected SystemRegistry mReg;
	protected Camera cam;
	private Material material;
	private float x;
	private float y;
	private float z;
	private int tilesX = 1;
	private int tilesY = 1;
	private int[] frameSequence = new int[] { 0 };
	private float frameSequenceSpeed;
	private int firstFrame;
	private float fillRate = 1f;

	public void Init(SystemRegistry reg, Camera cam) {
		this.mReg = reg;
		this.cam = cam;
		if (material == null) {
			material = PrefabFactory.LoadMaterial(imageName);
		}
	}

	/// <summary>
	/// Used by the PrefabFactory to set up a new sprite.
	/// </summary>
	public void Create(SystemRegistry reg, Camera cam, int cols, int rows, string image, float scale, int tilesX, int tilesY) {
		this.cols = cols;
		this.rows = rows;
		this.imageName = image;
		this.scale = scale;
		this.tilesX = tilesX;
		this.tilesY = tilesY;
		this.material = reg.factory.GetMaterial(image);
		Init(reg, cam);
	}

	public void ChangeMaterial(Material m) {
		material = m;
		imageName = m.name;
	}

	public Camera GetCamera() {
		return cam;
	}

	//----------------------------------------
	// frames
	//----------------------------------------
	public void SetFrameSequence(int[] seq) {
		frameSequence = seq;
	}

	public void SetFrameSequenceSpeed(float speed) {
		frameSequenceSpeed = speed;
	}

	/// <summary>
	/// Shifts the sheet so that frame 0 of every sequence is the given frame.
	/// </summary>
	public void ReplaceFirstFrame(int frame) {
		firstFrame = frame;
	}

	/// <summary>
	/// The frame shown now; an animated sequence advances by its speed in frames per second * 10.
	/// </summary>
	public int GetFrame() {
		int i = 0;
		if (frameSequence.Length > 1 && frameSequenceSpeed > 0) {
			i = (int)(Time.time * frameSequenceSpeed * 10) % frameSequence.Length;
		}
		return firstFrame + frameSequence[i];
	}

	public int[] GetFrameSequence() {
		return frameSequence;
	}

	public void SetFillRateVertically(float rate) {
		fillRate = rate;
	}

	public float GetFillRate() {
		return fillRate;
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

	public float GetZ() {
		return z;
	}

	public float GetWidthInScreenSpace() {
		if (material == null || material.mainTexture == null) {
			return 0f;
		}
		return material.mainTexture.width / (float)cols * scale * tilesX / PrefabFactory.GameWidth(mReg);
	}

	/// <summary>
	/// Height of one frame, without the vertical fill rate.
	/// </summary>
	public float GetHeightInScreenSpace() {
		if (material == null || material.mainTexture == null) {
			return 0f;
		}
		return material.mainTexture.height / (float)rows * scale * tilesY / PrefabFactory.GameHeight(mReg);
	}

	/// <summary>
	/// The x that centres the sprite horizontally.
	/// </summary>
	public float GetCenterX() {
		return (1f - GetWidthInScreenSpace()) / 2f;
	}

	/// <summary>
	/// Where the sprite's top edge is on the screen; sprites of a scroll list move with it.
	/// </summary>
	public float GetScreenY() {
		return PrefabFactory.ToScreenY(cam, y);
	}

	public bool HitTest(Vector3 pos) {
		return HitTest(pos, 0f);
	}

	/// <summary>
	/// The tolerance widens the sprite on every side by that share of its size.
	/// </summary>
	public bool HitTest(Vector3 pos, float tolerance) {
		float w = GetWidthInScreenSpace();
		float h = GetHeightInScreenSpace() * fillRate;
		return PrefabFactory.IsInside(pos, x - w * tolerance, GetScreenY() - h * tolerance, w * (1 + 2 * tolerance), h * (1 + 2 * tolerance));
	}

	/// <summary>
	/// Tests an area of w x h around the sprite's centre, whatever the sprite's own size.
	/// </summary>
	public bool HitTestAroundCenter(Vector3 pos, float w, float h) {
		float cx = x + GetWidthInScreenSpace() / 2f;
		float cy = GetScreenY() + GetHeightInScreenSpace() / 2f;
		return PrefabFactory.IsInside(pos, cx - w / 2f, cy - h / 2f, w, h);
	}

	public void SetActive(bool flag) {
		gameObject.SetActive(flag);
	}

	public void Destroy() {
		Object.Destroy(gameObject);
	}
}
