using UnityEngine;

/// <summary>
/// The save and load screen: the slots of GameSavesList as LoadSaveEntry rows on the scroll list,
/// with tabs for the local and the cloud slots. In save mode a tap writes the slot (asking before
/// overwriting a used one) and the list shows the result; in load mode a tap loads the slot through
/// GameService.CallbackLoadGame. Delete asks for the next slot tapped and removes it after a
/// yes/no. Cancel returns -1 through the callback.
/// </summary>
public class PanelLoadSave : MonoBehaviour {
	public const int LOAD = GameSavesList.MODE_LOAD;
	public const int SAVE = GameSavesList.MODE_SAVE;
	public const int LOCAL = GameSavesList.MODE_LOCAL;
	public const int CLOUD = GameSavesList.MODE_CLOUD;
	private const string EMPTY = "[ Empty ]";

	public bool isInputActive;

	private SystemRegistry mReg;
	private GUICallbackDelegate callInputHandler;
	private int loadSaveMode;
	private int localCloudMode = LOCAL;
	private bool flagDeleteMode;
	private FlexList saveGames;
	private FlexList rows = new FlexList();		// GameObject, the parent of a row
	private FlexList entries = new FlexList();	// LoadSaveEntry
	private GameSavesEntry chosen;
	private FontBasic fontHeader;
	private Button btnLocal;
	private Button btnCloud;
	private Button btnDelete;
	private Button btnCancel;
	protected MouseController mouseController = new MouseController();

	public void Show(SystemRegistry reg, int loadSaveMode, GUICallbackDelegate callbackFunction) {
		mReg = reg;
		if (fontHeader == null) {
			fontHeader = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera);
			fontHeader.transform.parent = transform;
			btnLocal = mReg.factory.CreateButton(mReg, transform, "Local", 0.58f, 0.03f);
			btnCloud = mReg.factory.CreateButton(mReg, transform, "Cloud", 0.72f, 0.03f);
			btnDelete = mReg.factory.CreateButton(mReg, transform, "Delete", 0.72f, GameConfiguration.BUTTON_RIGHT_Y);
			btnCancel = mReg.factory.CreateButton(mReg, transform, "Cancel", GameConfiguration.BUTTON_RIGHT_X, GameConfiguration.BUTTON_RIGHT_Y);
		}
		this.loadSaveMode = loadSaveMode;
		callInputHandler = callbackFunction;
		localCloudMode = LOCAL;
		gameObject.SetActive(true);
		mReg.game.scrollListCamera.SetActive(true);
		Refresh();
	}

	/// <summary>
	/// Rebuilds the rows from the saves list; rows built before are reused, surplus ones hidden.
	/// </summary>
	private void Refresh() {
		if (localCloudMode == CLOUD) {
			mReg.gameSavesList.LoadCloudGameSaveEntries(mReg);
		}
		saveGames = mReg.gameSavesList.GetSaveGames(loadSaveMode, localCloudMode);
		for (int i = 0; i < Mathf.Max(saveGames.Count, rows.Count); i++) {
			if (i >= rows.Count) {
				GameObject row = new GameObject("Row " + i);
				row.transform.parent = transform;
				LoadSaveEntry entry = new LoadSaveEntry(mReg, row);
				entry.Create(i, (GameSavesEntry)saveGames[i], loadSaveMode, localCloudMode);
				rows.Add(row);
				entries.Add(entry);
			} else if (i < saveGames.Count) {
				((LoadSaveEntry)entries[i]).Assign((GameSavesEntry)saveGames[i], loadSaveMode, localCloudMode);
			}
			((GameObject)rows[i]).SetActive(i < saveGames.Count);
		}
		mReg.game.scrollListCamera.SetListHeight(saveGames.Count * LoadSaveEntry.GetHeight());
		fontHeader.SetText(flagDeleteMode ? "Delete: tap the save to delete" : (loadSaveMode == SAVE ? "Save Game" : "Load Game") + (localCloudMode == LOCAL ? " - Local" : " - Cloud"));
		fontHeader.SetPosition(0.02f, 0.045f, -1f);
		isInputActive = true;
		mouseController.Reset();
	}

	/// <summary>
	/// The row under the tap, or null; only rows inside the list's viewport count.
	/// </summary>
	private GameSavesEntry GetTappedEntry() {
		Rect r = mReg.cameraScroll.rect;
		if (mReg.game.scrollListCamera.IsDragActive() || !PrefabFactory.IsInside(Input.mousePosition, 0f, 1f - r.y - r.height, 1f, r.height)) {
			return null;
		}
		float h = LoadSaveEntry.GetHeight();
		for (int i = 0; i < saveGames.Count; i++) {
			if (PrefabFactory.IsInside(Input.mousePosition, 0f, mReg.game.scrollListCamera.ToScreenY(i * h), 1f, h)) {
				return (GameSavesEntry)saveGames[i];
			}
		}
		return null;
	}

	private void Update() {
		if (!isInputActive || !mouseController.IsButtonReleased()) {
			return;
		}
		if (btnCancel.HitTest(Input.mousePosition)) {
			flagDeleteMode = false;
			ReturnResult(-1);
		} else if (btnDelete.HitTest(Input.mousePosition)) {
			flagDeleteMode = !flagDeleteMode;
			Refresh();
		} else if (btnLocal.HitTest(Input.mousePosition) || btnCloud.HitTest(Input.mousePosition)) {
			localCloudMode = btnLocal.HitTest(Input.mousePosition) ? LOCAL : CLOUD;
			Refresh();
		} else {
			chosen = GetTappedEntry();
			bool flagEmpty = chosen != null && chosen.content.Equals(EMPTY);
			if (chosen == null || (flagDeleteMode && flagEmpty)) {
				return;
			}
			if (flagDeleteMode) {
				Ask("Delete this save?", CallbackDelete);
			} else if (loadSaveMode == LOAD) {
				ReturnResult(0);
				mReg.game.CallbackLoadGame(chosen.fileId, localCloudMode);
			} else if (flagEmpty) {
				CallbackOverwrite(DlgYesNo.YES);
			} else {
				Ask("Overwrite this save?", CallbackOverwrite);
			}
		}
	}

	private void Ask(string question, GUICallbackDelegate callback) {
		isInputActive = false;
		mReg.game.dlgYesNo.Show(mReg, string.Empty, question, callback);
	}

	private void CallbackOverwrite(int yesNo) {
		if (yesNo == DlgYesNo.YES) {
			mReg.pm.Save(mReg, localCloudMode, chosen.fileId, mReg.sm.GetCampaignId(), mReg.sm.GetScenId(), mReg.sm.GetTurnNo(), mReg.tileGrid);
		}
		Refresh();
	}

	private void CallbackDelete(int yesNo) {
		if (yesNo == DlgYesNo.YES) {
			mReg.pm.Delete(localCloudMode, chosen.fileId);
		}
		flagDeleteMode = false;
		Refresh();
	}

	/// <summary>
	/// Hides the panel; the callback gets -1 only for cancel (a load goes on in CallbackLoadGame).
	/// </summary>
	private void ReturnResult(int result) {
		gameObject.SetActive(false);
		mReg.game.scrollListCamera.SetActive(false);
		if (result == -1) {
			callInputHandler(result);
		}
	}
}
