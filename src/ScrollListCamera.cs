using UnityEngine;

/// <summary>
/// The camera of the scrolling lists (saves, items). Entries are placed in list space, y from 0
/// downward; the camera shows the part of the list below its scroll position inside its viewport
/// and scrolls when the list is dragged or the wheel is turned.
/// </summary>
public class ScrollListCamera : MonoBehaviour {
	private float scrollPos;
	private float listHeight;
	private bool dragActive;
	private float dragStartY;
	private float scrollAtDragStart;
	private bool pressed;

	public void SetActive(bool flag) {
		gameObject.SetActive(flag);
	}

	/// <summary>
	/// The list's full height in screen space; the list scrolls back to its top.
	/// </summary>
	public void SetListHeight(float height) {
		listHeight = height;
		scrollPos = 0f;
	}

	private Rect GetViewport() {
		return GetComponent<Camera>().rect;
	}

	private float GetTop() {
		Rect r = GetViewport();
		return 1f - r.y - r.height;
	}

	public float ToScreenY(float y) {
		return GetTop() + y - scrollPos;
	}

	/// <summary>
	/// Whether an element at list position y with height h shows inside the viewport.
	/// </summary>
	public bool IsVisible(float y, float h) {
		float sy = ToScreenY(y);
		return sy + h > GetTop() && sy < GetTop() + GetViewport().height;
	}

	public bool IsDragActive() {
		return dragActive;
	}

	private void ScrollTo(float pos) {
		scrollPos = Mathf.Clamp(pos, 0f, Mathf.Max(0f, listHeight - GetViewport().height));
	}

	private void Update() {
		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (wheel != 0) {
			ScrollTo(scrollPos - wheel * 0.1f);
		}
		float y = 1f - Input.mousePosition.y / Screen.height;
		if (Input.GetMouseButtonDown(0)) {
			pressed = true;
			dragActive = false;
			dragStartY = y;
			scrollAtDragStart = scrollPos;
		} else if (pressed && Input.GetMouseButton(0)) {
			if (Mathf.Abs(y - dragStartY) * Screen.height > SystemRegistry.DRAG_THRESHOLD_PIXEL_SCROLL_LIST) {
				dragActive = true;
			}
			if (dragActive) {
				ScrollTo(scrollAtDragStart - (y - dragStartY));
			}
		} else if (!Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0)) {
			// the release frame keeps the drag flag, so a drag's release is no tap
			pressed = false;
			dragActive = false;
		}
	}
}
