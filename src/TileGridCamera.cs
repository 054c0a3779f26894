using UnityEngine;

/// <summary>
/// The battlefield camera on Camera.main. It looks along +z at the grid on the plane z = 0: a drag
/// pans it, Magnify and Minify move it closer or further, Lock makes it follow a transform (the
/// cursor during the computer's turns), and SetGridPositionCentred glides it to a tile.
/// </summary>
public class TileGridCamera : MonoBehaviour {
	public const float DISTANCE_DEFAULT = 10f;
	public const float DISTANCE_MIN = 4f;
	public const float DISTANCE_MAX = 20f;
	public const float DISTANCE_DIALOG = 7f;
	private const float ZOOM_STEP = 0.5f;
	private const float GLIDE_SPEED = 0.2f;	// share of the way per frame

	private TileGrid grid;
	private Transform lockTarget;
	private bool flagGlide;
	private Vector3 glideTarget;
	private bool flagPressed;
	private bool flagDragActive;
	private Vector3 dragOrigin;
	private Vector3 camOrigin;
	private float distanceBeforeDialog = DISTANCE_DEFAULT;

	/// <summary>
	/// Centres the camera over a new grid at the default distance.
	/// </summary>
	public void Init(TileGrid grid) {
		this.grid = grid;
		transform.position = new Vector3(grid.GetColsCount() / 2f, -grid.GetRowsCount() / 2f, -DISTANCE_DEFAULT);
		Reset();
	}

	/// <summary>
	/// Drops any drag, glide or lock in progress; the position stays.
	/// </summary>
	public void Reset() {
		flagPressed = false;
		flagDragActive = false;
		flagGlide = false;
		lockTarget = null;
	}

	/// <summary>
	/// Keeps the camera over the grid and puts its centre on a tile centre.
	/// </summary>
	public void SnapToGrid() {
		Vector3 p = ClampToGrid(transform.position);
		transform.position = new Vector3(Mathf.Floor(p.x) + 0.5f, Mathf.Floor(p.y) + 0.5f, p.z);
	}

	private Vector3 ClampToGrid(Vector3 p) {
		if (grid == null) {
			return p;
		}
		return new Vector3(Mathf.Clamp(p.x, 0f, grid.GetColsCount()), Mathf.Clamp(p.y, -grid.GetRowsCount(), 0f),
			Mathf.Clamp(p.z, -DISTANCE_MAX, -DISTANCE_MIN));
	}

	public void Lock(Transform t) {
		lockTarget = t;
	}

	public void Unlock() {
		lockTarget = null;
	}

	public void SetGridPositionCentred(int x, int y) {
		Vector3 p = grid.GetWorldPosition(x, y);
		glideTarget = ClampToGrid(new Vector3(p.x, p.y, transform.position.z));
		flagGlide = true;
	}

	public bool IsPanningActive() {
		return flagGlide;
	}

	public bool IsDragActive() {
		return flagDragActive;
	}

	public void Magnify(float f) {
		transform.position = ClampToGrid(transform.position + new Vector3(0, 0, f * ZOOM_STEP));
	}

	public void Minify(float f) {
		transform.position = ClampToGrid(transform.position - new Vector3(0, 0, f * ZOOM_STEP));
	}

	public void ZoomInForDialog() {
		distanceBeforeDialog = -transform.position.z;
		transform.position = new Vector3(transform.position.x, transform.position.y, -DISTANCE_DIALOG);
	}

	public void ZoomOutFromDialog() {
		transform.position = new Vector3(transform.position.x, transform.position.y, -distanceBeforeDialog);
	}

	/// <summary>
	/// After a pinch the remaining finger becomes the new drag origin.
	/// </summary>
	public void FixDragOriginAfterPinch(float x, float y) {
		dragOrigin = new Vector3(x, y, 0);
		camOrigin = transform.position;
		flagPressed = true;
	}

	/// <summary>
	/// World units per screen pixel at the camera's distance from the grid.
	/// </summary>
	private float GetWorldPerPixel() {
		Camera cam = GetComponent<Camera>();
		return 2f * -transform.position.z * Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad / 2f) / (Screen.height * cam.rect.height);
	}

	/// <summary>
	/// Pans while the button is held and moved past the drag threshold. The drag flag lasts until
	/// the frame after the release, so the release of a drag does not count as a tap.
	/// </summary>
	public void ProcessUserInput() {
		if (Input.GetMouseButtonDown(0)) {
			flagPressed = true;
			flagDragActive = false;
			dragOrigin = Input.mousePosition;
			camOrigin = transform.position;
		} else if (flagPressed && Input.GetMouseButton(0)) {
			Vector3 delta = Input.mousePosition - dragOrigin;
			if (!flagDragActive && delta.magnitude > SystemRegistry.DRAG_THRESHOLD_PIXEL) {
				flagDragActive = true;
			}
			if (flagDragActive) {
				float f = GetWorldPerPixel();
				transform.position = ClampToGrid(new Vector3(camOrigin.x - delta.x * f, camOrigin.y - delta.y * f, transform.position.z));
			}
		} else if (!Input.GetMouseButton(0)) {
			flagPressed = false;
			flagDragActive = false;
		}
	}

	private void Update() {
		if (lockTarget != null) {
			glideTarget = ClampToGrid(new Vector3(lockTarget.position.x, lockTarget.position.y, transform.position.z));
			flagGlide = true;
		}
		if (flagGlide) {
			Vector3 p = transform.position;
			Vector3 d = glideTarget - p;
			if (d.magnitude < 0.01f) {
				transform.position = glideTarget;
				flagGlide = false;
			} else {
				transform.position = p + d * GLIDE_SPEED;
			}
		}
	}
}
