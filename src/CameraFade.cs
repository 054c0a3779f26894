using UnityEngine;

/// <summary>
/// Fades the screen in from black over one second.
/// </summary>
public class CameraFade : MonoBehaviour {
	public float fadeSeconds = 1f;
	private float alpha;

	public void FadeIn() {
		alpha = 1f;
	}

	private void Update() {
		if (alpha > 0) {
			alpha = Mathf.Max(0f, alpha - Time.deltaTime / fadeSeconds);
		}
	}
}
