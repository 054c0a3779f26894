/*
 * Keeps the table of contents of save slots, with one list of local entries and one of cloud
 * entries, and builds the text shown for each slot. AddOrChangeEntry creates or updates an entry
 * by fileId. Load and Save persist only the local list, the save counter and the suspension flag
 * to a binary file under Application.persistentDataPath. LoadCloudGameSaveEntries rebuilds the
 * cloud list from per-slot files read through reg.pm. GetSaveGames turns either list into a sorted
 * list for the load or save screen, and adds an empty slot when saving.
 */
using System;
using System.IO;
using UnityEngine;

public class GameSavesList {
	// reference GameSavesEntry.cs
	public const byte MODE_LOAD = 1;
	public const byte MODE_SAVE = 2;
	
	public const byte MODE_LOCAL = 1;
	public const byte MODE_CLOUD = 2;
	
	/// <summary>
	/// These ids mark the special slots; regular slots get ids from GetSaveGames, which is the save
	/// counter plus one locally and 1 to MAX_CLOUD_SAVES in the cloud.
	/// </summary>
	public const int FILE_ID_SUSPENSION = -1;
	public const int FILE_ID_AUTOSAVE_TURN = -2;
	public const int FILE_ID_AUTOSAVE = 0;
	
	/// <summary>
	/// Static, so all instances share one counter; Load restores it, Save writes it, and
	/// GetSaveCounter raises it to the highest cloud running number.
	/// </summary>
	private static int saveCounter;
	
	// FlexList of GameSavesEntry
	private FlexList gameSaves;
	
	// FlexList of GameSavesEntry
	private FlexList cloudSaves;
	
	/// <summary>
	/// Set when AddOrChangeEntry sees the suspension id, cleared by SetSuspensionFileCorrupted, and
	/// persisted by Save.
	/// </summary>
	private bool flagSuspenseSaveExists;
	
	
	
	public GameSavesList() {
		gameSaves = new FlexList();
		cloudSaves = new FlexList();
	}
	
	
	public static string CLOUD_FILENAME_ICLOUD_PREFIX = "tactics_maiden_icloud";
	public static string CLOUD_FILENAME_DROPBOX_PREFIX = "tactics_maiden_dropbox";
	
	public static string DROPBOX_APP_PATH = string.Empty;
	
	
	
	/// <summary>
	/// Relative to Application.persistentDataPath; Load and Save both build the full path from it.
	/// </summary>
	private static string FILE_NAME_GAME_SAVES_LIST = "games_toc.sav";
	
	// returns -1 if none existing
	public int GetListSize(int localCloudMode) {
		// A local list holding the autosave plus three saves gives 3, while the cloud count is
		// returned as is.
		if (localCloudMode == MODE_LOCAL) {
			return gameSaves.Count - 1;  // ASSERT: last entry is the autosave
		} else {
			return cloudSaves.Count;
		}
	}
	
	public int GetListSizeMax(int localCloudMode) {
		if (localCloudMode == MODE_LOCAL) {
			return GameConfiguration.MAX_LOCAL_SAVES;
		} else {
			return GameConfiguration.MAX_CLOUD_SAVES;
		}
	}
	
	// campaignInfo = campaign_name + " - " + Play_Time + " - Min. difficulty: xxx"
	public string AddOrChangeEntry(SystemRegistry reg, int modeLocalCloud, int fileId, int runningNo, string timestamp, string campaignName, int noScenWon, int silver, int rating, int ratingMax, int minDifficultyUsed, long playtime) {
		FlexList currList;
		if (modeLocalCloud == MODE_CLOUD) {
			currList = cloudSaves;
		} else {
			currList = gameSaves;
		}
		
		// A suspension save only sets the flag: no entry is stored, and the campaign name comes
		// back unchanged.
		if (fileId == FILE_ID_SUSPENSION) {
			flagSuspenseSaveExists = true;
			return campaignName;
		}
		
		GameSavesEntry gameSavesEntry = null;
		// Entries are keyed by fileId, so a second call for the same id overwrites that entry
		// instead of adding one.
		for (int i = 0, n = currList.Count; i < n; i++) {
			GameSavesEntry gse = (GameSavesEntry)currList[i];
			if (gse.fileId == fileId) {
				gameSavesEntry = gse;
				break;
			}
		}
		if (gameSavesEntry == null) {
			gameSavesEntry = new GameSavesEntry();
			currList.Add(gameSavesEntry);
		}
		
		gameSavesEntry.fileId = fileId;
		gameSavesEntry.timestamp = timestamp;
		gameSavesEntry.accomplishedScenarios = noScenWon;
		gameSavesEntry.campaignName = campaignName;
		gameSavesEntry.silver = silver;
		gameSavesEntry.rating = rating;
		gameSavesEntry.ratingMax = ratingMax;
		gameSavesEntry.minDifficultyUsed = minDifficultyUsed;
		gameSavesEntry.playtime = playtime;
		
		// Fixed running numbers far above any counter value put both autosaves first when sorted
		// by running number, and the turn autosave comes before the scenario autosave.
		if (fileId == FILE_ID_AUTOSAVE_TURN) {
			gameSavesEntry.content = "autosave: Replay turn.   Won: " + noScenWon + "   Silver: " + silver;
			gameSavesEntry.runningNo = 999999999; 
		} else if (fileId == FILE_ID_AUTOSAVE) {
			gameSavesEntry.content = "autosave: Replay last scenario.   Won: " + noScenWon + "   Silver: " + silver;
			gameSavesEntry.runningNo = 999999997; 
		} else {
			// A running number of -1 means a new save, which takes the next counter value; an
			// overwritten save keeps its number, so its position in the list stays the same.
			if (runningNo == -1) {
				// new save
				IncSaveCounter();
				gameSavesEntry.runningNo = GetSaveCounter();
			} else {
				// save
				gameSavesEntry.runningNo = runningNo;
			}
			// For example, running number 5, 3 wins and 120 silver give "#5   Won: 3   Silver: 120
			// " followed by the timestamp.
			gameSavesEntry.content = "#" + gameSavesEntry.runningNo
					+ "   Won: " + noScenWon 
					+ "   Silver: " + silver
					+ "   " + gameSavesEntry.timestamp;
		}
											
		gameSavesEntry.campaignInfo = campaignName + " - " + GetPlayTimeString(reg, playtime) + " - Min. difficulty: " + GameOptions.GetDifficulty(minDifficultyUsed);
		return gameSavesEntry.campaignInfo;
	}

	private string GetPlayTimeString(SystemRegistry reg, long playtime) {
		// -1 stands for the running campaign: its stored seconds plus the whole seconds passed
		// since reg.timestampAtReload.
		if (playtime == -1) {
			long bonusSeconds = (long)Mathf.Floor((float)DateTime.Now.Subtract(reg.timestampAtReload).TotalSeconds);
			long totalSeconds = (reg.gameTimeSecondsCampaign + bonusSeconds);
			long minutes = totalSeconds / 60;
			return string.Format("Play Time {0:0}:{1:00}", (minutes / 60), (minutes % 60));
		} else {
			// Seconds are dropped, so 3725 seconds makes 62 minutes, shown as "Play Time 1:02".
			long minutes = playtime / 60;
			return string.Format("Play Time {0:0}:{1:00}", (minutes / 60), (minutes % 60));
		}
	}


	public void LoadCloudGameSaveEntries(SystemRegistry reg) {
		// The cloud list is rebuilt from scratch by probing every slot from 1 to MAX_CLOUD_SAVES;
		// a slot that returns null is skipped.
		cloudSaves = new FlexList();
		for (int i = 1; i <= GetListSizeMax(MODE_CLOUD); i++) {
			GameSavesEntry gameSavesEntry;
			// Dropbox slots are read as files; any other cloud setting uses the cloud-file reader.
			if (GameOptions.cloud == GameOptions.CLOUD_DROPBOX) {
				gameSavesEntry = reg.pm.GetGameSavesEntryFromFile(GetFilename(MODE_CLOUD, i));
			} else {
				gameSavesEntry = reg.pm.GetGameSavesEntryFromCloudFile(GetFilename(MODE_CLOUD, i));
			}
			if (gameSavesEntry != null) {
				// Going through AddOrChangeEntry rebuilds content and campaignInfo from the stored
				// fields and keeps each stored running number.
				AddOrChangeEntry(reg, MODE_CLOUD, gameSavesEntry.fileId, gameSavesEntry.runningNo, gameSavesEntry.timestamp, gameSavesEntry.campaignName, gameSavesEntry.accomplishedScenarios, gameSavesEntry.silver, gameSavesEntry.rating, gameSavesEntry.ratingMax, gameSavesEntry.minDifficultyUsed, gameSavesEntry.playtime);
			}
		}
	}
	
	public void RemoveEntry(int modeLocalCloud, int fileId) {
		FlexList currList;
		if (modeLocalCloud == MODE_CLOUD) {
			currList = cloudSaves;
		} else {
			currList = gameSaves;
		}
		
		GameSavesEntry gameSavesEntry = null;
		// Only the first entry with a matching id is removed; an unknown id leaves the list
		// unchanged, and the suspension flag is never touched.
		for (int i = 0, n = currList.Count; i < n; i++) {
			GameSavesEntry gse = (GameSavesEntry)currList[i];
			if (gse.fileId == fileId) {
				gameSavesEntry = gse;
				break;
			}
		}
		if (gameSavesEntry != null) {
			currList.Remove(gameSavesEntry);
		}
	}
	
	
	public string GetFilename(int modeLocalCloud, int fileId) {
		// The special ids map to fixed names whatever the mode, so local and cloud share them.
		if (fileId == FILE_ID_SUSPENSION) {
			return "suspension.sav";
		} else if (fileId == FILE_ID_AUTOSAVE) {
			return "autosave.sav";
		} else if (fileId == FILE_ID_AUTOSAVE_TURN) {
			return "temp01.sav";
		} else {
			if (modeLocalCloud == MODE_LOCAL) {
				// Regular local slots map like fileId 3 to "game3.sav".
				return "game" + fileId + ".sav";
			} else {
				// Any cloud setting other than iCloud gets the Dropbox prefix.
				if (GameOptions.cloud == GameOptions.CLOUD_ICLOUD) {
					return CLOUD_FILENAME_ICLOUD_PREFIX + fileId + ".sav";
				} else {
					return CLOUD_FILENAME_DROPBOX_PREFIX + fileId + ".sav";
				}
			}
		}
	}
	
	public void Load() {
		gameSaves = new FlexList();
		
		try {
			// This first open only tests that the file can be opened for reading.
			using (FileStream fs = new FileStream(Application.persistentDataPath + "/" + FILE_NAME_GAME_SAVES_LIST, FileMode.Open, FileAccess.Read)) {
				using (BinaryReader br = new BinaryReader(fs)) {
					br.Close();
				}
			}
		}catch{
			// If it can't, the list has just been emptied, so Save writes a table of contents with
			// no entries, the current counter and the flag.
			Save();
			return;
		}
		// Any exception while reading is swallowed, which leaves the entries added before the
		// failure in gameSaves.
		try {
			using (FileStream fs = new FileStream(Application.persistentDataPath + "/" + FILE_NAME_GAME_SAVES_LIST, FileMode.Open, FileAccess.Read)) {
				using (BinaryReader br = new BinaryReader(fs)) {
					// Fields are read in exactly the order Save writes them; changing one side
					// breaks the other.
					br.BaseStream.Seek(0, SeekOrigin.Begin);
					SetSaveCounter(br.ReadInt32());
					flagSuspenseSaveExists = br.ReadBoolean();
					int sizeVec = br.ReadInt32();
					for (int i = 0; i < sizeVec; i++) {
						GameSavesEntry gameSavesEntry = new GameSavesEntry();
						// Rating, ratingMax, minDifficultyUsed and playtime are not part of this
						// record, so entries restored here don't carry them.
						gameSavesEntry.fileId = br.ReadInt32();
						gameSavesEntry.runningNo = br.ReadInt32();
						gameSavesEntry.campaignName = br.ReadString();
						gameSavesEntry.silver = br.ReadInt32();
						gameSavesEntry.accomplishedScenarios = br.ReadInt32();
						gameSavesEntry.timestamp = br.ReadString();
						gameSavesEntry.content = br.ReadString();
						gameSavesEntry.campaignInfo = br.ReadString();
						gameSaves.Add(gameSavesEntry);
					}
					br.Close();
				}
			}
		}
		catch {
		}
	}
	
	
	public void Save() {
		try {
			using (FileStream fs = new FileStream(Application.persistentDataPath + "/" + FILE_NAME_GAME_SAVES_LIST, FileMode.OpenOrCreate, FileAccess.Write)) {
				using (BinaryWriter bw = new BinaryWriter(fs)) {
					// Writes a counter, a flag, a count and then one record per entry; Load
					// expects this layout.
					bw.Write(GetSaveCounter());
					bw.Write(flagSuspenseSaveExists);
					int sizeVec = gameSaves.Count;
					bw.Write(sizeVec);
					for (int i = 0; i < sizeVec; i++) {
						GameSavesEntry gameSavesEntry = (GameSavesEntry)gameSaves[i];
						bw.Write(gameSavesEntry.fileId);
						bw.Write(gameSavesEntry.runningNo);
						bw.Write(gameSavesEntry.campaignName);
						bw.Write(gameSavesEntry.silver);
						bw.Write(gameSavesEntry.accomplishedScenarios);
						bw.Write(gameSavesEntry.timestamp);
						bw.Write(gameSavesEntry.content);
						bw.Write(gameSavesEntry.campaignInfo);
					}
					bw.Close();
				}
			}
		}
		catch {
		}
	}
	
	public bool ExistsSuspensionFile() {
		return flagSuspenseSaveExists;
	}
	
	public void SetSuspensionFileCorrupted() {
		// Changes only the in-memory flag; it stays on disk until Save runs.
		flagSuspenseSaveExists = false;
	}
	
	
	public int GetSaveCounter() {
		// Reading the counter also raises it to the highest cloud running number, so local and
		// cloud saves share one numbering.
		int maxRunningNo = 0;
		for (int i = 0, n = cloudSaves.Count; i < n; i++) {
			GameSavesEntry gse = (GameSavesEntry)cloudSaves[i];
			if (maxRunningNo < gse.runningNo) {
				maxRunningNo = gse.runningNo;
			}
		}
		if (maxRunningNo > saveCounter) {
			saveCounter = maxRunningNo;
		}
		return saveCounter;
	}
	
	public void SetSaveCounter(int i) {
		saveCounter = i;
	}
	
	public void IncSaveCounter() {
		saveCounter++;
	}
	
	public string GetTimeStamp() {
		// DateTime.ToString uses the current culture, so the stored text depends on the device
		// locale.
		return DateTime.Now.ToString();
	}
	
	// MODE_LOAD, returns all added saves (standard as well as autosave)
	// MODE_SAVE, returns all added saves (game1.sav, game2.sav, ... in usage) 
	// and adds an empty entry for the first available file
	public FlexList GetSaveGames(int modeLoadSave, int modeLocalCloud) {
		FlexList saveGames;
		FlexList currList;
		if (modeLocalCloud == MODE_CLOUD) {
			currList = cloudSaves;
		} else {
			currList = gameSaves;
		}
		
		saveGames = new FlexList();
		for (int i = 0, n = currList.Count; i < n; i++) {
			GameSavesEntry gameSavesEntry = (GameSavesEntry)currList[i];
			// The turn autosave is hidden unless flagScumLoading is nonzero; the save screen also
			// hides both autosaves, because they can't be picked as targets.
			if (gameSavesEntry.fileId == FILE_ID_AUTOSAVE_TURN && GameOptions.flagScumLoading == 0) {
				continue;
			}
			if (modeLoadSave == MODE_SAVE && (gameSavesEntry.fileId == FILE_ID_AUTOSAVE || gameSavesEntry.fileId == FILE_ID_AUTOSAVE_TURN)) {
				continue;
			}
			saveGames.Add(gameSavesEntry);
		}
		// LeqRunningNumber reverses the numeric comparison, so an ascending sort by it puts higher
		// running numbers first.
		saveGames.Sort(new FlexList.DelegateLeq(LeqRunningNumber));
		
		// MODE_SAVE only
		if (modeLoadSave == MODE_SAVE && GetListSize(modeLocalCloud) < GetListSizeMax(modeLocalCloud)) {
			// The empty slot is offered only while the list is below its maximum size.
			GameSavesEntry newGameSave = new GameSavesEntry();
			if (modeLocalCloud == MODE_LOCAL) {
				// A local file id follows the counter, so it matches the running number the new
				// save will get.
				newGameSave.fileId = GetSaveCounter() + 1;
			} else {
				// Cloud ids are reused: if slots 1 and 3 are taken, the new save goes to slot 2.
				newGameSave.fileId = GetFreeCloudFileId(saveGames);
			}
			newGameSave.runningNo = GetSaveCounter() + 1;
			newGameSave.content = "[ Empty ]";
			newGameSave.campaignName = string.Empty;
			newGameSave.campaignInfo = string.Empty;
			// Inserted at index 0, so the empty slot sits above all existing saves.
			saveGames.Insert(0, newGameSave);
		}
		
		return saveGames;
	}
	
	
	// finds file id, which is not used in FlexList
	// returns id, not file name, i.e. id is between 1 and listSizeMax for Cloud
	// relevant for Cloud only
	private int GetFreeCloudFileId(FlexList list) {
		int listSizeMax = GetListSizeMax(MODE_CLOUD);
		// Returns the lowest id from 1 to MAX_CLOUD_SAVES that no entry in the list uses.
		for (int fileId = 1; fileId <= listSizeMax; fileId++) {
			bool flagFound = false;
			for (int i = 0, n = list.Count; i < n; i++) {
				GameSavesEntry gameSavesEntry = (GameSavesEntry)list[i];
				if (gameSavesEntry.fileId == fileId) {
					flagFound = true;
					break;
				}
			}
			if (!flagFound) {
				return fileId;
			}
		}
		// Returns the maximum plus one when every slot is in use.
		return listSizeMax + 1;
	}
	
	
	protected bool LeqRunningNumber(object a, object b) {
		GameSavesEntry g1 = (GameSavesEntry)a;
		GameSavesEntry g2 = (GameSavesEntry)b;
		// Equal running numbers also count as "less or equal" in either order.
		return (g1.runningNo >= g2.runningNo);
	}
	
}
