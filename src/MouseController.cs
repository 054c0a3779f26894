using UnityEngine;

/// <summary>
/// Tells a panel when the mouse button or finger was released. A release counts only when the
/// press happened after the last Reset, and while one controller has exclusive usage the others
/// see no input.
/// </summary>
public class MouseController {
	private static MouseController exclusiveOwner;

	private int resetFrame = -1;
	private bool pressSeen;

	public MouseController() {
	}

	public void Reset() {
		resetFrame = Time.frameCount;
		pressSeen = false;
	}

	public void SetExclusiveUsage(bool flag) {
		if (flag) {
			exclusiveOwner = this;
		} else if (exclusiveOwner == this) {
			exclusiveOwner = null;
		}
	}

	private bool IsAllowed() {
		return exclusiveOwner == null || exclusiveOwner == this;
	}

	public bool IsMouseClickActive() {
		if (Input.GetMouseButtonDown(0) && Time.frameCount != resetFrame) {
			pressSeen = true;
		}
		return IsAllowed() && pressSeen && Input.GetMouseButton(0);
	}

	public bool IsButtonReleased() {
		if (Input.GetMouseButtonDown(0) && Time.frameCount != resetFrame) {
			pressSeen = true;
		}
		if (!Input.GetMouseButtonUp(0) || !pressSeen || Time.frameCount == resetFrame) {
			return false;
		}
		pressSeen = false;
		return IsAllowed();
	}
}
