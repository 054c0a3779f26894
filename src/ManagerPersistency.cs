/*
 * Saves and loads a whole campaign-and-battle state as one binary stream, either to a local file
 * under the persistent data path or to a cloud store through mReg.myCloud. Save first registers
 * the slot in mReg.gameSavesList, then builds the full byte image in memory through
 * GetByteArrayForSaving and WriteContents, and only then writes it out. Load and LoadFromByteArray
 * hand a reader to ReadContents, which clears the live character and object lists and rebuilds the
 * scenario, camera, pools and campaign record from the stream. The reader must consume fields in
 * exactly the writer's order and widths; it accepts the tags TM_01, TM_02 and TM_03, while the
 * writer emits only TM_03. Save and Delete serialize on mSaveLock.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

public class ManagerPersistency {
	/// <summary>
	/// charList, allyPool, sm and items are copied from the registry once, in the constructor.
	/// enemyPool, objList, buffList and the rest are read through mReg at each use, so replacing
	/// one of the cached objects in the registry later is not seen here.
	/// </summary>
	CharList charList;
	CharPool allyPool;
	SystemRegistry mReg;
	ManagerScenario sm;
	ManagerItems items;

	public object mSaveLock; //To prevent writing occuring in parallel

	/// <summary>
	/// The registry must already hold sm, charList, allyPool and items when this runs, because
	/// their references are copied here.
	/// </summary>
	public ManagerPersistency(SystemRegistry reg)
	{
		mReg = reg;
		sm = mReg.sm;
		charList = mReg.charList;
		allyPool = mReg.allyPool;
		items = mReg.items;
		
		mSaveLock = new object();
	}

	/// <summary>
	/// Reads only the header of a local save, for the slot list. Any exception, such as a missing
	/// file or a truncated stream, gives null. An unknown format tag instead returns an entry left
	/// at its default values.
	/// </summary>
	public GameSavesEntry GetGameSavesEntryFromFile(string filename)
	{
		GameSavesEntry ret = new GameSavesEntry();
		try
		{
			using (FileStream fs = new FileStream(Application.persistentDataPath + "/" + 
				filename, FileMode.Open, FileAccess.Read))
			{
				using (BinaryReader br = new BinaryReader(fs))
				{
					br.BaseStream.Seek(0, SeekOrigin.Begin);
					LoadGameSavesEntry(br, ret);

					br.Close();
				}
			}
			return ret;
		}
		catch
		{
			return null;
		}
	}
	
	/// <summary>
	/// Same header read for a cloud slot. It gives null when the cloud store reports no such file,
	/// or when loading or parsing throws.
	/// </summary>
	public GameSavesEntry GetGameSavesEntryFromCloudFile(string filename)
	{
		GameSavesEntry ret = new GameSavesEntry();
		try
		{
			if (!mReg.myCloud.ExistsFile(filename))
			{
				return null;
			}
			byte[] byteArray;
			byteArray = mReg.myCloud.LoadFromCloudFile(filename);
			MemoryStream ms = new MemoryStream(byteArray);

			BinaryReader br = new BinaryReader(ms);
			br.BaseStream.Seek(0, SeekOrigin.Begin);

			LoadGameSavesEntry(br, ret);

			br.Close();
			ms.Close();

			return ret;
		}
		catch
		{
			return null;
		}
	}
	
	/// <summary>
	/// Reads the leading fields in the order WriteContents writes them. The campaign id is turned
	/// into a display name through mReg.cmps. For an unknown tag it returns at once and leaves the
	/// entry untouched.
	/// </summary>
	public void LoadGameSavesEntry(BinaryReader br, GameSavesEntry gameSaveEntry)
	{
		string strSaveGameFormat = br.ReadString();
		if (!strSaveGameFormat.Equals("TM_01") 
			&& !strSaveGameFormat.Equals("TM_02")
		    && !strSaveGameFormat.Equals("TM_03"))
		{
			return;
		}			
		gameSaveEntry.fileId = br.ReadInt32();
		gameSaveEntry.runningNo = br.ReadInt32();
		gameSaveEntry.timestamp = br.ReadString();		

		string campaignId = br.ReadString();
		gameSaveEntry.campaignName = mReg.cmps.GetCampaignRecord(campaignId).GetName();
		
		// Only TM_03 has the campaign info string and the three squad placeholders between the
		// campaign id and the stats, so older tags go straight to silver.
		if (strSaveGameFormat.Equals("TM_03"))
		{
			//campaign info
			gameSaveEntry.campaignInfo = br.ReadString();
			
			//Read and ignore current chosen squad
			br.ReadString();
			br.ReadInt32();
			br.ReadBoolean();			
		}

		//stats
		gameSaveEntry.silver = br.ReadInt32();
		gameSaveEntry.rating = br.ReadInt32();
		gameSaveEntry.ratingMax = br.ReadInt32();
		gameSaveEntry.minDifficultyUsed = br.ReadInt32();
		gameSaveEntry.accomplishedScenarios = br.ReadInt32();

		// TM_02 and TM_03 store play time here. Only the first of the two Int64 counters, the
		// campaign one, is taken. TM_01 keeps its counters at the end of the file, so playtime
		// stays at its default.
		if (!strSaveGameFormat.Equals("TM_01"))
		{
			gameSaveEntry.playtime = br.ReadInt64();
		}
	}
	
	/// <summary>
	/// Mode 2 with iCloud reads from the iCloud store; every other case reads the local file. Any
	/// failure yields null.
	/// </summary>
	public TileGrid Load(int modeLocalCloud, int fileId)
	{
		TileGrid tileGrid = null;
		
		try
		{
			if (modeLocalCloud == GameSavesList.MODE_CLOUD)
			{
				if ((GameOptions.cloud != GameOptions.CLOUD_DROPBOX))
				{					
					byte[] byteArray;
					// The cloud path goes through LoadFromByteArray, which passes -1 rather than
					// fileId to ReadContents.
					byteArray = mReg.myCloud.LoadFromCloudFile(mReg.gameSavesList.GetFilename(modeLocalCloud, fileId));					
					tileGrid = LoadFromByteArray(byteArray);
					return tileGrid;
				}
			}
			
			using (FileStream fs = new FileStream(Application.persistentDataPath + "/" + 
				mReg.gameSavesList.GetFilename(modeLocalCloud, fileId), FileMode.Open, FileAccess.Read))
			{
				using (BinaryReader br = new BinaryReader(fs))
				{
					br.BaseStream.Seek(0, SeekOrigin.Begin);

					// The real slot id is passed so that ReadContents can apply its autosave
					// rules.
					tileGrid = ReadContents(br, fileId);

					br.Close();
				}
			}
		}
		catch
		{
		}
		// ReadContents catches its own errors, so the catch above mostly sees file-open failures.
		// A grid built before a failure inside ReadContents can still come back.
		return tileGrid;
	}
	
	/// <summary>
	/// Registers the slot in the saves list first, then writes the file. The running number comes
	/// from the list's save counter; a save that could not be written returns -1. The whole
	/// operation holds mSaveLock so two saves or a save and a delete never interleave.
	/// </summary>
	public int Save(SystemRegistry reg, int modeLocalCloud, int fileId, string campaignId, int scenId, int turnNo, TileGrid tileGrid)
	{
		int runningNo = -1;
		lock (mSaveLock)
		{
			// The list entry is created or updated before any bytes exist. The returned campaign
			// info string is what WriteContents stores in the TM_03 header.
			string campaignInfo = mReg.gameSavesList.AddOrChangeEntry(reg, 
				modeLocalCloud, 
				fileId, 
				-1, 
				mReg.gameSavesList.GetTimeStamp(), 
				mReg.sm.GetCampaignRecord().GetName(), 
				mReg.sm.GetCampaignRecord().accomplishedScenarios, 
				Char.GetSilver(), 
				mReg.rating,
				mReg.game.Cmp().GetMaxRating(),
				Mathf.Min(mReg.minDifficultyUsed, GameOptions.difficulty), -1);

			// Taken after AddOrChangeEntry has run. This number is written into the file header
			// and returned to the caller.
			runningNo = mReg.gameSavesList.GetSaveCounter();
			
			//in memory cache as byte array first, so a failed write changes no file and takes no slot:
			//the list goes back to what its file holds
			byte[] byteArray;
			try
			{
				byteArray = GetByteArrayForSaving(runningNo, fileId, campaignId, scenId, turnNo, tileGrid, campaignInfo);
			}
			catch
			{
				mReg.gameSavesList.Load();
				return -1;
			}
			
			// Mode 2 goes to the iCloud store only when iCloud is in use. With Dropbox it falls
			// through and is written as a local file under the mode-2 filename.
			if (modeLocalCloud == GameSavesList.MODE_CLOUD)
			{
				if ((GameOptions.cloud != GameOptions.CLOUD_DROPBOX))
				{
					mReg.myCloud.SaveToCloudFile(mReg.gameSavesList.GetFilename(modeLocalCloud, fileId), byteArray);
					// The list file is written only once SaveToCloudFile has returned.
					mReg.gameSavesList.Save();
					return runningNo;
				}
			}					
			
			using (FileStream fs = new FileStream(Application.persistentDataPath + "/" + 
				mReg.gameSavesList.GetFilename(modeLocalCloud, fileId), FileMode.OpenOrCreate, FileAccess.Write))
			{
				fs.Write(byteArray, 0, byteArray.Length);
			}
			
			// As with the cloud path, the list file is saved after the slot file has been written.
			mReg.gameSavesList.Save();	
		}
		return runningNo;
	} 
	
	/// <summary>
	/// Parses a full save held in memory, as loaded from the cloud store. ReadContents gets -1 as
	/// the file id, so its autosave branches apply only if FILE_ID_AUTOSAVE is also -1.
	/// </summary>
	public TileGrid LoadFromByteArray(byte[] byteArray)
	{
		TileGrid tileGrid = null;
		try
		{
			MemoryStream ms = new MemoryStream(byteArray);
			
			BinaryReader br = new BinaryReader(ms);
			br.BaseStream.Seek(0, SeekOrigin.Begin);

			tileGrid = ReadContents(br, -1);

			br.Close();
			ms.Close();		
		}
		catch
		{
		}
		return tileGrid;
	}
	
	/// <summary>
	/// Closing the writer first flushes it, and MemoryStream.ToArray still works after the stream
	/// is closed. Exceptions from WriteContents pass through to the caller, and Save relies on this
	/// to reload the list.
	/// </summary>
	public byte[] GetByteArrayForSaving(int runningNo, int fileId, string campaignId, int scenId, int turnNo, TileGrid tileGrid, string campaignInfo)
	{
		byte[] byteArray;
		MemoryStream ms = new MemoryStream();
			
		BinaryWriter bw = new BinaryWriter(ms);
			
		WriteContents(bw, fileId, runningNo, campaignId, scenId, turnNo, tileGrid, campaignInfo);

		bw.Close();
		byteArray = ms.ToArray();
		ms.Close();

		return byteArray;
	}
	
	/// <summary>
	/// Mode 1 removes only the local file. Any other mode with Dropbox removes both the local
	/// file and the Dropbox copy, and with iCloud only the iCloud copy. The list entry is
	/// removed in every case.
	/// </summary>
	public void Delete(int modeLocalCloud, int fileId)
	{
		lock (mSaveLock)
		{
			if (modeLocalCloud == GameSavesList.MODE_LOCAL)
			{
				File.Delete(Application.persistentDataPath + "/" + 
					mReg.gameSavesList.GetFilename(modeLocalCloud, fileId));				
			} else if (GameOptions.cloud == GameOptions.CLOUD_DROPBOX)
			{
				File.Delete(Application.persistentDataPath + "/" + 
					mReg.gameSavesList.GetFilename(modeLocalCloud, fileId));
				mReg.myCloud.DeleteFile(mReg.gameSavesList.GetFilename(modeLocalCloud, fileId));
			} else
			{
				mReg.myCloud.DeleteFile(mReg.gameSavesList.GetFilename(modeLocalCloud, fileId));
			}
			
			// File.Delete does not throw when the file is absent, so a missing local copy still
			// lets the entry be removed.
			mReg.gameSavesList.RemoveEntry(modeLocalCloud, fileId);
			mReg.gameSavesList.Save();
		}
	}	

	/// <summary>
	/// Writes the TM_03 layout field by field, and ReadContents must read each field in the same
	/// order and width. It also changes the registry: minDifficultyUsed, both play-time counters
	/// and their timestamps are updated as they are written.
	/// </summary>
	private void WriteContents(BinaryWriter bw, int fileId, int runningNo, string campaignId, int scenId, int turnNo, TileGrid tileGrid, string campaignInfo)
	{
		try
		{
			bw.Write("TM_03");
			bw.Write(fileId);
			bw.Write(runningNo);
			bw.Write(mReg.gameSavesList.GetTimeStamp());					
			bw.Write(campaignId);
			bw.Write(campaignInfo);
			
			//Write dummy values instead of current chosen squad
			bw.Write(string.Empty);
			bw.Write(0);
			bw.Write(false);

			bw.Write(Char.GetSilver());		
			bw.Write(mReg.rating);
			bw.Write(mReg.game.Cmp().GetMaxRating());
			
			// Storing the minimum back keeps a lowered difficulty recorded. Example: minimum 3
			// with current difficulty 1 writes 1; a later save at difficulty 4 still writes 1.
			mReg.minDifficultyUsed = Mathf.Min(mReg.minDifficultyUsed, GameOptions.difficulty);
			bw.Write(mReg.minDifficultyUsed);			
			bw.Write(mReg.sm.GetCampaignRecord().accomplishedScenarios);
			
			// Adds the whole seconds since timestampAtReload, then resets that timestamp, so
			// repeated saves do not count the same interval twice. Example: 100 s stored and 42.7
			// s elapsed gives Floor 42, so 142 is written.
			mReg.gameTimeSecondsCampaign = mReg.gameTimeSecondsCampaign + (long)Mathf.Floor((float)DateTime.Now.Subtract(mReg.timestampAtReload).TotalSeconds);
			bw.Write(mReg.gameTimeSecondsCampaign);
			mReg.timestampAtReload = DateTime.Now;
			
			// The scenario counter works the same way, measured against timestampAtScenarioStart.
			mReg.gameTimeSecondsScenario = mReg.gameTimeSecondsScenario + (long)Mathf.Floor((float)DateTime.Now.Subtract(mReg.timestampAtScenarioStart).TotalSeconds);
			bw.Write(mReg.gameTimeSecondsScenario);
			mReg.timestampAtScenarioStart = DateTime.Now;
			
			FlexList scenAccomplished = mReg.sm.GetCampaignRecord().GetScenariosAccomplished();
			// Each list is written as an Int32 count followed by its items, and the reader loops
			// on that count.
			bw.Write(scenAccomplished.Count);
			for (int i = 0; i < scenAccomplished.Count; i++)
			{
				ScenarioRecord scenRecord = (ScenarioRecord) scenAccomplished[i];
				bw.Write(scenRecord.id);
			}
			
			CampaignRecord cmpRecord = mReg.sm.GetCampaignRecord();
			int noOfAssignments = cmpRecord.charClassSelections.Count;
			bw.Write(noOfAssignments);
			for (int i = 0; i < noOfAssignments; i++)
			{
				// The reader takes the class id as a single byte, so AssignedClassId must be
				// written as one byte for the fields after it to line up.
				bw.Write(cmpRecord.charClassSelections[i].FirstName);
				bw.Write(cmpRecord.charClassSelections[i].AssignedClassId);
			}
			
			bw.Write(mReg.noOfDefeats);
			bw.Write(mReg.noOfRetreats);
			
			bw.Write(mReg.lastUsedSeed);

			int size = mReg.sm.collectedChests.Count;
			bw.Write(size);
			for (int i = 0; i < size; i++)
			{
				// A silver reward is marked by -1 in the id slot, and the reader turns -1 back
				// into silver with subtype 0. Example: silver with lvlAmount 50 is written as -1,
				// 50.
				Reward reward = mReg.sm.collectedChests[i];								
				//id
				if (reward.type == Reward.TYPE_SILVER)
				{
					bw.Write(-1);
				} else
				{
					bw.Write(reward.subType);
				}
				//lvl
				bw.Write(reward.lvlAmount);
			}					
			
			FlexList hirableMercs = mReg.sm.GetCampaignRecord().GetHirableMercs();
			bw.Write(hirableMercs.Count);
			for (int i = 0; i < hirableMercs.Count; i++)
			{
				MercRecord mr = (MercRecord) hirableMercs[i];
				
				// classId is read back with ReadByte, so it must stay a one-byte field.
				bw.Write(mr.classId);	
				bw.Write(mr.name);
				bw.Write(mr.displayName);
				bw.Write(mr.lvl);
				bw.Write(mr.eliteLvl);
				bw.Write(mr.exp);
				bw.Write(mr.wasBought);
			}

			// scenId and turnNo come from the caller, not from mReg.sm.
			bw.Write(scenId);
			bw.Write(turnNo);	
			bw.Write(mReg.enemyPool.GetSpawnProbability());
			bw.Write(mReg.cursor.GetX());		
			bw.Write(mReg.cursor.GetY());
			// The position is taken from Camera.main, but on load it is restored into
			// mReg.camera's transform.
			bw.Write(Camera.main.transform.position.x);
			bw.Write(Camera.main.transform.position.y);
			bw.Write(Camera.main.transform.position.z);
			
			bw.Write(Faction.IsWarNeutralAlly());
			bw.Write(Faction.IsWarNeutralEnemy());						
			
			bw.Write(mReg.objList.GetSize());
			IEnumerator it = mReg.objList.GetEnumerator();
			while (it.MoveNext())
			{
				Obj obj;
				obj = (Obj) it.Current;
				// The reader expects this type as one byte, followed by the info string and two
				// Int32 coordinates.
				bw.Write(obj.GetType());
				bw.Write(obj.GetInfo());
				bw.Write(obj.GetX());
				bw.Write(obj.GetY());
			}
			
			// Both caps come before the three character lists: ally pool, then enemy pool, then
			// charList. ReadContents refills them in that order.
			bw.Write(allyPool.GetMaxActiveFactionMembers());		
			bw.Write(mReg.enemyPool.GetMaxActiveFactionMembers());	
			
			bw.Write(allyPool.GetSize());
			it = allyPool.GetEnumerator();
			while (it.MoveNext())
			{
				Char chr = (Char) it.Current;
				WriteCharacter(chr, bw);					
			}		

			bw.Write(mReg.enemyPool.GetSize());
			it = mReg.enemyPool.GetEnumerator();
			while (it.MoveNext())
			{
				Char chr = (Char) it.Current;
				WriteCharacter(chr, bw);
			}

			bw.Write(charList.GetSize());
			it = charList.GetEnumerator();
			while (it.MoveNext())
			{
				Char chr = (Char) it.Current;
				WriteCharacter(chr, bw);
			}
			
			//Buffs
			bw.Write(mReg.buffList.GetSize());
			it = mReg.buffList.GetEnumerator();
			while (it.MoveNext())
			{
				Buff buff = (Buff) it.Current;
				// Read back as string, Int32, byte, Int32, Int32, so attrib must be a single byte.
				bw.Write(buff.name);
				bw.Write(buff.factionSrc);
				bw.Write(buff.attrib);
				bw.Write(buff.amount);
				bw.Write(buff.duration);
			}			
			
			// Inventory and scenario statistics are written by their own classes.
			// LoadInventoryItems and the stats Load must consume exactly what these write, at this
			// point in the stream.
			items.SaveInventoryItems(bw);		
			
			//Stats
			mReg.sm.GetCurrentScenarioStats().Save(bw);

			// Array.empty size does not need to be saved since the battle has been won
			bw.Write(0);
			
			// Last field of the file. The reader treats a stream that ends before it as false.
			bw.Write(mReg.sm.GetCampaignRecord().flagFinishedCampaign);
		}
		catch
		{
			// Logs and rethrows, so GetByteArrayForSaving and Save both see the failure.
			Debug.Log("Error while saving the game");
			throw;
		}
	}
	
	/// <summary>
	/// Writes one character in the layout ReadCharacter expects for TM_03. The four equipment slots
	/// sit at fixed indices 0 to 3 with three values each, and each value is read back as a byte.
	/// </summary>
	private void WriteCharacter(Char chr, BinaryWriter bw)
	{
		try
		{
			bw.Write(chr.GetClassId());
			bw.Write(chr.GetLvl());
			bw.Write(chr.GetFirstName());
			bw.Write(chr.GetDisplayName());
			bw.Write(chr.IsFacingWest());
			
			//unused strPlanningScript and planningScriptIndex
			bw.Write(string.Empty);
			bw.Write(0);
			
			// hack: backward compatiblity with older format
			bw.Write(false);

			bw.Write(chr.GetX());
			bw.Write(chr.GetY());
			bw.Write(chr.GetFaction());
			bw.Write(chr.IsKeyChar());
			bw.Write(chr.GetEliteLvl());
			bw.Write(chr.IsSummoned());
			bw.Write(chr.GetNoOfTimesDefeated());
			// ReadCharacter reads conditions as one byte and passes it to AddCondition.
			bw.Write(chr.GetConditions());

			bw.Write(chr.equipment[0].type);
			bw.Write(chr.equipment[0].lvl);
			bw.Write(chr.equipment[0].classAbility);

			bw.Write(chr.equipment[1].type);
			bw.Write(chr.equipment[1].lvl);
			bw.Write(chr.equipment[1].classAbility);

			bw.Write(chr.equipment[2].type);
			bw.Write(chr.equipment[2].lvl);
			bw.Write(chr.equipment[2].classAbility);

			bw.Write(chr.equipment[3].type);
			bw.Write(chr.equipment[3].lvl);
			bw.Write(chr.equipment[3].classAbility);

			bw.Write(chr.GetExp());
			bw.Write(chr.GetHP());
			bw.Write(chr.GetTurnsStillKnockedOut());
			bw.Write(chr.GetMP());
			bw.Write(chr.GetAgg());
			bw.Write(chr.HasFinishedTurn());
			bw.Write(chr.IsHidden());
			bw.Write(chr.canLootChest);
			bw.Write(chr.IsPoolCharacter());

			bw.Write(chr.GetAIRole());
			// The courier target and both waypoints must be non-null here, or the write throws and
			// the save fails.
			bw.Write(chr.GetAICourierTarget().GetX());
			bw.Write(chr.GetAICourierTarget().GetY());
			bw.Write(chr.GetAIWaypoint1().GetX());
			bw.Write(chr.GetAIWaypoint1().GetY());
			bw.Write(chr.GetAIWaypoint2().GetX());
			bw.Write(chr.GetAIWaypoint2().GetY());

			bw.Write(chr.defaultSkill);

			// Focus levels are written by the focus object itself, and ReadFocusLevels must read
			// the same bytes.
			chr.focus.WriteFocusLevels(bw);

			//allies only
			if (chr.IsAlly())
			{
				// The reader checks IsAlly on the rebuilt character. The faction written above
				// must therefore give the same IsAlly result after reload, or these 21 Int32
				// values are skipped or read wrongly.
				bw.Write(chr.statEmployed);					
				bw.Write(chr.statNoOfKills);
				bw.Write(chr.statNoOfDeaths);
				bw.Write(chr.statTurnsSurvived);
				bw.Write(chr.statMoved);					
				bw.Write(chr.statMaxDamage);		
				bw.Write(chr.statTotalDamageDirect);		
				bw.Write(chr.statTotalDamageRetaliation);		
				bw.Write(chr.statTotalHPLoss);		
				bw.Write(chr.statOutpostsConquered);		
				bw.Write(chr.statPillarsConquered);		
				bw.Write(chr.statGoldLooted);		
				bw.Write(chr.statItemsLooted);		
				bw.Write(chr.statChestsCollected);		
				bw.Write(chr.statNoOfTimesAttacked);		
				bw.Write(chr.statNoOfAttacks);		
				bw.Write(chr.statHealingDone);		
				bw.Write(chr.statHealingReceived);		
				bw.Write(chr.statUnitsAffectedBySkills);

				//backward compatibility
				bw.Write(0);
				bw.Write(0);
			}
			
			// Written for every character, after the ally-only block.
			bw.Write(chr.statDamageThisTurn);
		}
		catch
		{
			// a character written in part would misalign every later field
			throw;
		}
	}
	
	/// <summary>
	/// Rebuilds the live game state from a stream. The character lists and objects are cleared
	/// before the format check, so even a rejected file leaves them empty. Any exception is logged
	/// and the grid built so far is returned, which is null if the failure came before
	/// CreateScenario.
	/// </summary>
	private TileGrid ReadContents(BinaryReader br, int fileId)
	{		
		charList.Clear();
		allyPool.Clear();
		mReg.enemyPool.Clear();
		mReg.objList.Clear();
		
		TileGrid tileGrid = null;
		try
		{			
			string strSaveGameFormat = br.ReadString();			
			if (!strSaveGameFormat.Equals("TM_01") 
				&& !strSaveGameFormat.Equals("TM_02")
			    && !strSaveGameFormat.Equals("TM_03"))
			{		
				return null;			
			}

			int id = br.ReadInt32();			
			int runningNo = br.ReadInt32();			
			string strTimestamp = br.ReadString();		
			string campaignId = br.ReadString();
			
			if (strSaveGameFormat.Equals("TM_03"))
			{
				//campaign info
				br.ReadString();
				
				//current chosen squad
				br.ReadString();
				br.ReadInt32();
				br.ReadBoolean();			
			}
			
			Char.SetSilver(br.ReadInt32());
			mReg.rating = br.ReadInt32();
			//max rating, not needed, determined by squad count
			br.ReadInt32();			
			mReg.minDifficultyUsed = br.ReadInt32();
			mReg.cmps.GetCampaignRecord(campaignId).accomplishedScenarios = br.ReadInt32();			
			
			if (!strSaveGameFormat.Equals("TM_01"))
			{	
				try
				{
					// Timestamps restart at load time, so WriteContents later adds only the time
					// played since this load. If either Int64 read fails, both counters become 0.
					mReg.timestampAtReload = DateTime.Now;
					mReg.timestampAtScenarioStart = DateTime.Now;
					
					mReg.gameTimeSecondsCampaign = br.ReadInt64();					
					mReg.gameTimeSecondsScenario = br.ReadInt64();
				} catch
				{
					mReg.gameTimeSecondsCampaign = 0;
					mReg.gameTimeSecondsScenario = 0;
				}				
			}

			CampaignRecord cmpRecord = mReg.cmps.GetCampaignRecord(campaignId);
			// Accomplished scenarios are replaced, not merged: the record is reset and each saved
			// id is enforced again.
			cmpRecord.ResetScenarioAccomplished();
			int size = br.ReadInt32();
			for (int i = 0; i < size; i++)
			{
				int accomplishedScenId = br.ReadInt32();
				cmpRecord.EnforceScenarioAccomplished(accomplishedScenId);
			}		
			if (strSaveGameFormat.Equals("TM_03"))
			{
				CampaignRecord cmpRecord2 = mReg.cmps.GetCampaignRecord(campaignId);
				// Only TM_03 stores char assignments, so older formats keep whatever assignments
				// the record already held.
				cmpRecord2.ResetCharAssignments();
	
				int noOfAssignments = br.ReadInt32();
				for (int i = 0; i < noOfAssignments; i++)
				{
					string firstname = br.ReadString();
					byte classId = br.ReadByte();
					cmpRecord2.AddCharAssignment(firstname, classId);
				}
			}

			int noOfDefeats = br.ReadInt32();		
			// An autosave still reads the defeat count but does not restore it, so the in-memory
			// value is kept.
			if (fileId != GameSavesList.FILE_ID_AUTOSAVE)
			{
				mReg.noOfDefeats = noOfDefeats;
			}
			mReg.noOfRetreats = br.ReadInt32();
			mReg.lastUsedSeed = br.ReadInt32();

			int rewardSize = br.ReadInt32();
			// collectedChests is replaced with a new list, and -1 restores a silver reward with
			// subtype 0.
			mReg.sm.collectedChests = new RewardList();
			for (int i = 0; i < rewardSize; i++)
			{
				int subType = br.ReadInt32();
				int lvl = br.ReadInt32();			
				if (subType == -1)
				{
					mReg.sm.collectedChests.Add(Reward.TYPE_SILVER, 0, lvl);
				} else
				{			
					mReg.sm.collectedChests.Add(Reward.TYPE_ITEM, subType, lvl);
				}
			}

			cmpRecord.ResetHirableMercs();
			int noOfHirableMercs = br.ReadInt32();
			for (int i = 0; i < noOfHirableMercs; i++)
			{
				byte classId = br.ReadByte();
				string name = br.ReadString();
				string displayName = br.ReadString();
				int lvl = br.ReadInt32();
				int eliteLvl = br.ReadInt32();
				int exp = br.ReadInt32();
				bool wasBought = br.ReadBoolean();
				
				cmpRecord.AddHirableMerc(classId, name, displayName, lvl, eliteLvl, exp, wasBought, true);
			}

			int scenId = br.ReadInt32();
			sm.SetScenId(scenId);
			sm.SetTurnNo(br.ReadInt32());
			mReg.enemyPool.SetSpawnProbability(br.ReadInt32());
			
			// An autosave builds scenario 0 with the flag set to true, instead of the saved
			// scenario id.
			if (fileId == GameSavesList.FILE_ID_AUTOSAVE)				
			{
				tileGrid = sm.CreateScenario(campaignId, 0, true);
			}
			else
			{
				tileGrid = sm.CreateScenario(campaignId, scenId, false);
			}
			
			// The camera is initialised on the new grid before its stored position is applied
			// below.
			mReg.camera.Init(tileGrid);

			int x = br.ReadInt32();				
			int y = br.ReadInt32();				
			// The cursor coordinates are always read so the stream stays aligned, but only
			// non-autosave slots apply them.
			if (fileId != GameSavesList.FILE_ID_AUTOSAVE)
			{
				mReg.cursor.SetXY(x, y);
			}

			float cameraX = br.ReadSingle();	
			float cameraY = br.ReadSingle();	
			float cameraZ = br.ReadSingle();						
			mReg.camera.transform.position = new Vector3(cameraX, cameraY, cameraZ);
			// Reset and SnapToGrid run after the position is set, so they start from the restored
			// position.
			mReg.camera.Reset();
			mReg.camera.SnapToGrid();
			Faction.DeclareWarNeutralAlly(br.ReadBoolean());
			Faction.DeclareWarNeutralEnemy(br.ReadBoolean());		

			size = br.ReadInt32();
			for (int i = 0; i < size; i++)					
			{
				Byte objType = br.ReadByte();
				string info = br.ReadString();
				int objX = br.ReadInt32();
				int objY = br.ReadInt32();
				mReg.objList.Add(objType, info, objX, objY);
			}
			
			// CharPools [AllyPool and EnemyPool]						
			allyPool.SetMaxActiveFactionMembers(br.ReadInt32());
			mReg.enemyPool.SetMaxActiveFactionMembers(br.ReadInt32());

			// Chars [AllyPool]
			int noOfChars = br.ReadInt32();
			// ReadCharacter receives the format tag because TM_03 characters carry four extra
			// fields after the display name.
			for (int i = 0; i < noOfChars; i++)
			{
				Char newChar = ReadCharacter(br, strSaveGameFormat);
				allyPool.Add(newChar);
			}			

			// Chars [EnemyPool]
			noOfChars = br.ReadInt32();
			for (int i = 0; i < noOfChars; i++)
			{
				Char newChar = ReadCharacter(br, strSaveGameFormat);
				mReg.enemyPool.Add(newChar);
			}

			// Chars [CharList/NPCs, without Team]
			noOfChars = br.ReadInt32();
			for (int i = 0; i < noOfChars; i++)
			{
				Char newChar = ReadCharacter(br, strSaveGameFormat);					
				charList.Add(newChar);
			}			

			//Buffs
			mReg.buffList.Clear();
			int noOfBuffs = br.ReadInt32();
			for (int i = 0; i < noOfBuffs; i++)
			{
				// C# evaluates the arguments left to right, so they follow the written order:
				// name, faction source, attribute byte, amount, duration.
				Buff buff = new Buff (br.ReadString(), br.ReadInt32(), 
					br.ReadByte(), br.ReadInt32(), br.ReadInt32());
				mReg.buffList.AddBuff(buff);
			}

			items.LoadInventoryItems(br);
			
			//Stats
			mReg.sm.GetCurrentScenarioStats().Load(br);

			// Array.empty size does not need to be saved since the battle has been won
			br.ReadInt32();

			// A stream that ends before this field gives false instead of failing the whole load.
			try
			{
				cmpRecord.flagFinishedCampaign = br.ReadBoolean();
			}
			catch
			{
				cmpRecord.flagFinishedCampaign = false;
			}
			
			// TM_01 stores its two play-time counters after everything else, so they are read last
			// here. TM_02 and TM_03 read them near the header.
			if (strSaveGameFormat.Equals("TM_01"))
			{
				try
				{
					mReg.timestampAtReload = DateTime.Now;
					mReg.timestampAtScenarioStart = DateTime.Now;
					
					mReg.gameTimeSecondsCampaign = br.ReadInt64();					
					mReg.gameTimeSecondsScenario = br.ReadInt64();
				} catch
				{
					mReg.gameTimeSecondsCampaign = 0;
					mReg.gameTimeSecondsScenario = 0;
				}			
			}
		}
		catch
		{
			Debug.Log("Error while loading the save game");
		}		
		return tileGrid;
	}
	
	/// <summary>
	/// Rebuilds one character. The identity fields go to CharFactory.Create, the rest is applied
	/// through setters in stream order, and focus bonuses are applied only after every field is in.
	/// </summary>
	private Char ReadCharacter(BinaryReader br, string strSaveGameFormat)
	{		
		byte classId = br.ReadByte();
		int lvl = br.ReadInt32();
		string firstName = br.ReadString();
		string displayName = DirtyHack.RemoveTrailingParagraph(br.ReadString());
		bool isFacingWest = false;
		
		// Formats before TM_03 lack the facing flag and the three placeholders, so isFacingWest
		// stays false and reading goes straight to the coordinates.
		if (strSaveGameFormat.Equals("TM_03"))
		{
			isFacingWest = br.ReadBoolean();
			
			//unused strPlanningScript and planningScriptIndex
			br.ReadString();
			br.ReadInt32();
			br.ReadBoolean();
		}			

		int x = br.ReadInt32();
		int y = br.ReadInt32();
		int faction = br.ReadInt32();
		bool keyChar = br.ReadBoolean();
		int eliteLvl = br.ReadInt32();
		bool isSummoned = br.ReadBoolean();
		// A character with this first name saved at elite level 0 is loaded at elite level 1. Any
		// other level is kept.
		if ((firstName.Equals("Jennifer")) && (eliteLvl == 0))
		{
			eliteLvl = 1;
		}
		
		Char chr = CharFactory.Create(mReg, true, classId, lvl, firstName, displayName, x, y, faction, keyChar, eliteLvl, isSummoned, 
			true, lvl);

		chr.SetNoOfTimesDefeated(br.ReadInt32()); 
		chr.AddCondition(br.ReadByte());

		chr.equipment[0].type = br.ReadByte();
		chr.equipment[0].lvl = br.ReadByte();
		chr.equipment[0].classAbility = br.ReadByte();

		chr.equipment[1].type = br.ReadByte();
		chr.equipment[1].lvl = br.ReadByte();
		chr.equipment[1].classAbility = br.ReadByte();

		chr.equipment[2].type = br.ReadByte();
		chr.equipment[2].lvl = br.ReadByte();
		chr.equipment[2].classAbility = br.ReadByte();

		chr.equipment[3].type = br.ReadByte();
		chr.equipment[3].lvl = br.ReadByte();
		chr.equipment[3].classAbility = br.ReadByte();
		// After the raw bytes are set, each of the four slots is equipped again through mReg.items
		// with its type and level.
		for (int n = 0; n <= 3; n++)
		{
			mReg.items.EquipItem(chr, chr.equipment[n].type, chr.equipment[n].lvl);
		}

		chr.SetExp(br.ReadInt32());
		chr.SetHP(br.ReadInt32());
		chr.SetTurnsStillKnockedOut(br.ReadInt32());
		chr.SetMP(br.ReadInt32());
		chr.SetAgg(br.ReadInt32());
		chr.SetFinishedTurn(br.ReadBoolean());
		chr.SetHidden(br.ReadBoolean());
		chr.canLootChest = br.ReadBoolean();
		chr.SetPoolCharacter(br.ReadBoolean());
		
		chr.SetAIRole(br.ReadInt32());
		// Left-to-right argument evaluation reads x before y, matching the writer.
		chr.SetAICourierTarget(new Coord(br.ReadInt32(), br.ReadInt32()));	
		chr.SetAIWaypoint1(new Coord(br.ReadInt32(), br.ReadInt32()));
		chr.SetAIWaypoint2(new Coord(br.ReadInt32(), br.ReadInt32()));

		chr.defaultSkill = br.ReadInt32();		

		chr.focus.ReadFocusLevels(chr, br);		
		
		//allies only
		if (chr.IsAlly())
		{
			// IsAlly is asked of the character just built from the saved faction, matching the
			// writer's check.
			chr.statEmployed = br.ReadInt32();					
			chr.statNoOfKills = br.ReadInt32();
			chr.statNoOfDeaths = br.ReadInt32();
			chr.statTurnsSurvived = br.ReadInt32();
			chr.statMoved = br.ReadInt32();					
			chr.statMaxDamage = br.ReadInt32();		
			chr.statTotalDamageDirect = br.ReadInt32();		
			chr.statTotalDamageRetaliation = br.ReadInt32();		
			chr.statTotalHPLoss = br.ReadInt32();		
			chr.statOutpostsConquered = br.ReadInt32();		
			chr.statPillarsConquered = br.ReadInt32();		
			chr.statGoldLooted = br.ReadInt32();		
			chr.statItemsLooted = br.ReadInt32();		
			chr.statChestsCollected = br.ReadInt32();		
			chr.statNoOfTimesAttacked = br.ReadInt32();		
			chr.statNoOfAttacks = br.ReadInt32();		
			chr.statHealingDone = br.ReadInt32();		
			chr.statHealingReceived = br.ReadInt32();		
			chr.statUnitsAffectedBySkills = br.ReadInt32();

			//backward compatibility
			br.ReadInt32();			
			br.ReadInt32();				
		}
		
		//values not affected by focus levels
		chr.statDamageThisTurn = br.ReadInt32();

		//final bonus for char from focus elements, which got updated in the meantime
		chr.focus.ApplyFocusBasedChangesAfterCharReload(chr);
		// The earlier SetHP ran before the focus-based changes. This call applies the same HP
		// again once those changes are in.
		chr.SetHP(chr.GetHP());
		
		// Facing is applied last. For formats before TM_03 it is false.
		chr.FaceWest(isFacingWest);

		return chr;
	}

}
