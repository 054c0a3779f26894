/*
 * Keeps the player's options in static fields with defaults and persists them to a binary file
 * named Options in Unity's persistent data folder. Save writes the fields in a fixed order and
 * Load reads them in the same order, so the two must change together, and new fields belong at the
 * end. A missing file leaves the defaults in place. The later reads sit in inner try blocks, so
 * shorter files still restore their leading fields.
 */
using UnityEngine;
using System.IO;

public class GameOptions {	
	//------------------------------------------------------------
	// Defines 
	//------------------------------------------------------------

	private const string RMS_OPTIONS              = "Options";
	
	// options
    public static bool flagSound = true;
	public static int musicVol = 60;						// 0 = Aus, 10 = leiser, 20 = lauter	- UNITY DEFAULT IS 60
	/// <summary>
	/// Holds one of the DIFFICULTY_ constants below; the default 0 is DIFFICULTY_3.
	/// </summary>
	public static int difficulty = 0;
	public static int flagSpawnProbabilityMin = 0;
	public static bool flagFirstGameStart = true;
	public static int flagAutoSelect = 0;
	public static bool flagAutoEndTurn = true;
	public static int flagFriendlyFire = 0;
	public static float zoomSensitivity	= 3f;
	public static int flagPortraits = 0;
	public static int flagScumLoading = 0;
	public const int CLOUD_DROPBOX = 0;
	public const int CLOUD_ICLOUD = 1;
	/// <summary>
	/// GameController builds the cloud wrapper from cloudAfterRestart and then copies that value
	/// into cloud, so a changed choice takes effect on the next start.
	/// </summary>
	public static int cloud = CLOUD_DROPBOX;
	public static int cloudAfterRestart = CLOUD_DROPBOX;

	/// <summary>
	/// Stored inverted: true is written as 0 and false as 1, and Load maps 0 back to true and any
	/// other value to false.
	/// </summary>
	public static bool flagBlockingBuddies  = true;		
	
	// holds the Id of this game
	private static string gameId					= GameConfiguration.GAME_ID;
	
	public static bool flagPassingBuddiesAllowed {
		get {
			if(flagBlockingBuddies) {
				return false;
			} else {
				return true;
			}
		}
	}
	
	// current sort algorithm for gamesaves
	public static int currentSortAlgorithm = 1;
		
	//---------------------------------------
	// game configs
	//---------------------------------------
	public const int DIFFICULTY_1							= -2;	// 1 pawn
	public const int DIFFICULTY_2							= -1;	// 2 knights
	public const int DIFFICULTY_3							= 0; 	// 3 bishops
	public const int DIFFICULTY_4							= 1;	// 4 rooks
	public const int DIFFICULTY_5							= 2;	// 5 queens

	//------------------------------------------------------------
	// Save/Load
	//------------------------------------------------------------
	public static void Save(SystemRegistry reg) {
	try {		
		FileStream fileHandle = new FileStream (
		UnityEngine.Application.persistentDataPath + "/" + RMS_OPTIONS, 
		FileMode.OpenOrCreate, 
		FileAccess.Write
		);
						
		using (BinaryWriter binWriter = 
		       		new BinaryWriter(fileHandle)) {			
			binWriter.Write(flagSound);				
			binWriter.Write(musicVol);
			binWriter.Write(difficulty);
			binWriter.Write(flagSpawnProbabilityMin);
			binWriter.Write(flagFirstGameStart);
			
			// flagQuickButton is ignored in current versions, but we leave it in for compatibility reasons
			binWriter.Write(flagAutoSelect);
			
			binWriter.Write(flagAutoEndTurn);
			binWriter.Write(flagFriendlyFire);
			binWriter.Write(cloud);
			binWriter.Write(cloudAfterRestart);
			// Written as a length-prefixed string, so the byte offsets of the later fields shift
			// with its length.
			binWriter.Write(gameId);
			binWriter.Write(flagPortraits);
			// The float is truncated to an int, so 3.7 is saved as 3 and comes back from Load as
			// 3.0.
			binWriter.Write((int)zoomSensitivity);
			
			if(flagBlockingBuddies) {
				binWriter.Write(0);
			} else {
				binWriter.Write(1);
			}
			binWriter.Write(flagScumLoading);
			
			binWriter.Close ();
		}
	} catch {}
	}
	
	public static void Load(SystemRegistry reg) {
	try {
		using (FileStream fileStream = new FileStream(
		UnityEngine.Application.persistentDataPath + "/" + RMS_OPTIONS, FileMode.Open, FileAccess.Read)) {			
						
			using (BinaryReader reader = new BinaryReader(fileStream)) {
				reader.BaseStream.Seek(0, SeekOrigin.Begin);        
				flagSound = reader.ReadBoolean();
				musicVol = reader.ReadInt32();
				difficulty = reader.ReadInt32();
				flagSpawnProbabilityMin = reader.ReadInt32();
				flagFirstGameStart = reader.ReadBoolean();
			
				// flagQuickButton is ignored in current versions, but we leave it in for compatibility reasons
				reader.ReadInt32();
			
				flagAutoEndTurn = reader.ReadBoolean();
				// The stored value is read only to move the stream past it and is then overridden,
				// so auto end turn is on after any load that gets this far.
				flagAutoEndTurn = true;
				flagFriendlyFire = reader.ReadInt32();
				cloud = reader.ReadInt32();
				cloudAfterRestart = reader.ReadInt32();
				
				// read the stored game id
				try {
					// A file that ends before this point throws here; the catch keeps what was
					// already read and leaves the remaining fields at their defaults.
					gameId = reader.ReadString();
					flagPortraits = reader.ReadInt32();
				} catch {}
			
				// get the latest zoom sense
				try {
					zoomSensitivity = reader.ReadInt32();
					int tmpBlocking = reader.ReadInt32();
					if(tmpBlocking == 0) {
						flagBlockingBuddies = true;
					} else {
						flagBlockingBuddies = false;
					}
					
					flagScumLoading = reader.ReadInt32();
				} catch {}
								
				reader.Close();
			}
		}
	} catch {}
	}
	
	/// <summary>
	/// Maps the range -2 to 2 to labels: -2 gives "1 Pawn" and 2 gives "5 Queen". Any other value,
	/// such as 3, falls through to "unknown".
	/// </summary>
	public static string GetDifficulty(int difficulty) {
		switch(difficulty) {
			case DIFFICULTY_1:
			return "1 Pawn";
			
			case DIFFICULTY_2:
			return "2 Knight";
			
			case DIFFICULTY_3:
			return "3 Bishop";
			
			case DIFFICULTY_4:
			return "4 Rook";
			
			case DIFFICULTY_5:
			return "5 Queen";
		}
		
		return "unknown";
	}
}
