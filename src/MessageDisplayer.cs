using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows short messages one after the other in the middle of the screen, each for a few seconds;
/// the main update waits while one is pending.
/// </summary>
public class MessageDisplayer : MonoBehaviour {
	public float secondsPerMessage = 2f;

	private SystemRegistry mReg;
	private Queue<string> messages = new Queue<string>();
	private FontBasic font;
	private float shownSince = -1f;

	public void Init(SystemRegistry reg) {
		mReg = reg;
	}

	public void ShowMessage(string message) {
		messages.Enqueue(message);
	}

	public bool IsMessagePending() {
		return messages.Count > 0;
	}

	private void Update() {
		if (messages.Count == 0) {
			return;
		}
		if (font == null) {
			font = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 1.2f);
			font.transform.parent = transform;
		}
		if (shownSince < 0) {
			shownSince = Time.time;
			font.SetText(messages.Peek(), 0.6f, 0f);
			font.SetPosition(font.GetCenterX(), font.GetCenterY(), -8f);
			font.SetActive(true);
		} else if (Time.time - shownSince >= secondsPerMessage) {
			messages.Dequeue();
			shownSince = -1f;
			font.SetActive(false);
		}
	}
}
