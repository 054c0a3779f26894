/*
 * Loads the campaign definitions from the binary resource "scenarios/cmps" into CampaignRecord
 * objects. Each record holds its scenarios, its hirable mercenaries and the class chosen for each
 * named character. It also works out which scenarios a player can start. Campaigns reads the whole
 * file in its constructor, so every campaign and scenario exists before any lookup. After that,
 * callers change progress through flags such as flagAccomplished and flagFinishedCampaign.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Links a character's first name to the class ids it may take, and to the class it was given.
/// </summary>
public class CampaignCharSelectionRecord
{
	private string				firstName;
	private System.Collections.Generic.List<byte>	classIds;
	private byte				assignedClassId;
	

	public CampaignCharSelectionRecord(string firstName, params byte[] classIdParams)
	{
		this.firstName				= firstName;
		
		classIds					= new System.Collections.Generic.List<byte>();
		foreach(byte cid in classIdParams)
		{
			classIds.Add(cid);
		}
		
		assignedClassId				= CharClassIds.CLASS_ID_NONE;
	}
	
	
	public string FirstName
	{
		get { return	firstName;	}	
	}
	
	
	public System.Collections.Generic.List<byte> ClassIds
	{
		get { return	classIds;	}		
	}
	
	
	public byte AssignedClassId
	{
		get
		{ 
			// If no class was assigned, the first listed id is used. A record built with ids 3 and
			// 5 and no assignment returns 3. With no ids, it returns CLASS_ID_NONE.
			if((assignedClassId == CharClassIds.CLASS_ID_NONE) && (classIds.Count > 0))
			{
				return	classIds[0];
			}
			else
			{
				return	assignedClassId;	
			}
		}
		set	{	assignedClassId			= value;	}
	}
	
	
	public void AddClassId(byte classId)
	{
		classIds.Add(classId);
	}
}


public class CampaignRecord
{
	public				string				name;
	public				string				id;
	public				string				finalMessage;
	public				string				mapName;
	public				int					accomplishedScenarios;
						/// <summary>
						/// Holds ScenarioRecord objects, so each read casts back to that type.
						/// </summary>
						private FlexList	scenarioRecords;
	/// <summary>
	/// Holds MercRecord objects, whose names are used as keys.
	/// </summary>
	protected			FlexList			hirableMercs;
	public				int					maxLvlUnits;
	public				int					maxLvlScenarios;
	public				bool				flagFinishedCampaign;
	
	public System.Collections.Generic.List<CampaignCharSelectionRecord>	charClassSelections;
	

	public CampaignRecord(
		string name, 
		string id, 
		string mapName, 
		int maxLvlUnits, 
		int maxLvlScenarios,
		string finalMessage)
	{
		this.name					= name;
		this.id						= id;
		this.mapName				= mapName;
		this.maxLvlUnits			= maxLvlUnits;
		this.maxLvlScenarios		= maxLvlScenarios;
		scenarioRecords				= new FlexList();
		hirableMercs			= new FlexList();
		charClassSelections			= new System.Collections.Generic.List<CampaignCharSelectionRecord>();
		accomplishedScenarios		= 0;
		this.finalMessage			= finalMessage;
		
		flagFinishedCampaign		= false;
	}
	

	/// <summary>
	/// Uses an exact, case-sensitive name match, and any one match is enough.
	/// </summary>
	public bool IsCharSelectionClass(string firstName)
	{
		for(int i=0, s=charClassSelections.Count; i<s; i++)
		{
			if(charClassSelections[i].FirstName.Equals(firstName))
			{
				return	true;
			}
		}
		
		return	false;
	}
	
	
	/// <summary>
	/// Returns the AssignedClassId of the first record whose name matches, or CLASS_ID_NONE if no
	/// name matches.
	/// </summary>
	public byte GetCharSelectionClass(string firstName)
	{
		for(int i=0, s=charClassSelections.Count; i<s; i++)
		{
			if(charClassSelections[i].FirstName.Equals(firstName))
			{
				return	charClassSelections[i].AssignedClassId;
			}
		}
		
		return	CharClassIds.CLASS_ID_NONE;
	}
	
	
	public void ResetCharAssignments()
	{
		charClassSelections.Clear();
	}
	
	
	public void AddCharAssignment(string firstName, byte classId)
	{
		// The record has no class ids, so AssignedClassId returns exactly classId. It can't fall
		// back to a listed id.
		CampaignCharSelectionRecord					record				= new CampaignCharSelectionRecord(firstName, new byte[0]);
		record.AssignedClassId					= classId;
		charClassSelections.Add(record);
	}
	
	
	public string GetId()
	{
		return	id;
	}
	
	
	public string GetName()
	{
		return	name;
	}
	

	public void AddScenario(							
		int id, 
		int availableAfterId, 
		string title, 
		int level, 
		int type, 
		int x, 
		int y)
	{
		ScenarioRecord				record				= new ScenarioRecord(
																id, 
																availableAfterId, 
																title, 
																level, 
																type, 
																x, 
																y);
		scenarioRecords.Add(record);
	}
	
	
	/// <summary>
	/// Marks every record with this id. TYPE_BONUS_REPEAT scenarios stay unaccomplished, so they
	/// can be offered again. EnforceScenarioAccomplished marks them as well.
	/// </summary>
	public void SetScenarioAccomplished(int id)
	{
		for(int i=0, s=scenarioRecords.Count; i<s; i++)
		{
			ScenarioRecord				record				= (ScenarioRecord) scenarioRecords[i];
			
			if(record.id == id)
			{
				if(record.type != ScenarioRecord.TYPE_BONUS_REPEAT)
				{
					record.flagAccomplished		= true;
				}
			}
		}
	}
	
	
	public void EnforceScenarioAccomplished(int id)
	{
		for(int i=0, s=scenarioRecords.Count; i<s; i++)
		{
			ScenarioRecord				record				= (ScenarioRecord) scenarioRecords[i];
			
			if(record.id == id)
			{
				record.flagAccomplished		= true;
			}
		}
	}


	public void ResetScenarioAccomplished()
	{
		for(int i=0, s=scenarioRecords.Count; i<s; i++)
		{
			ScenarioRecord				record				= (ScenarioRecord) scenarioRecords[i];
			record.flagAccomplished		= false;
		}
	}
		
	
	/// <summary>
	/// The campaign-finished check reads cr, not this record. When highscore is set and this
	/// campaign's id isn't "tut" (ignoring case), every scenario is skipped and the result is
	/// empty.
	/// </summary>
	public FlexList GetScenariosAvailable(
			CampaignRecord cr, 
			bool highscore)
	{
		ScenarioRecord					finalScenario		= null;
		FlexList						allAvailable		= new FlexList();
		int	nrOfAllScens									= scenarioRecords.Count;
		int	nrOfBonusRepeatScensAvailable			= 0;
		
				
		for(int i=0, s=nrOfAllScens; i<s; i++)
		{
			ScenarioRecord				scenRec				= (ScenarioRecord) scenarioRecords[i];
			
			if(highscore)
			{
				if(!GetId().ToLower().Equals("tut"))
				{
					continue;
				}
			}
			
			// A scenario with availableAfterId 0 is open from the start until it is accomplished.
			if((!scenRec.flagAccomplished) && 
				(scenRec.availableAfterId == 0))
			{
				allAvailable.Add(scenRec);
			}
			else
			if(!scenRec.flagAccomplished)
			{
				// Any other unaccomplished scenario opens once some accomplished scenario has the
				// id named in its availableAfterId.
				for(int j=0; j<nrOfAllScens; j++)
				{
					ScenarioRecord aScen 	= (ScenarioRecord) scenarioRecords[j];
					if(!aScen.flagAccomplished)
					{
						continue;
					}
					
					if(scenRec.availableAfterId == aScen.id)
					{
						// The first unlocked TYPE_MAIN_STORY_BOTTLENECK scenario is held back as
						// finalScenario instead of being listed.
						if(
							(scenRec.type == ScenarioRecord.TYPE_MAIN_STORY_BOTTLENECK) &&
							(finalScenario == null)
						)
						{
							finalScenario	= scenRec;
						}
						else
						{							
							allAvailable.Add(scenRec);
							
							if(scenRec.type == ScenarioRecord.TYPE_BONUS_REPEAT)
							{
								nrOfBonusRepeatScensAvailable++;
							}
							
							break;
						}
					}
				}
			}
		}
	
		
		// Final scenario
		if(finalScenario != null)
		{
			// The held-back bottleneck is added only when every listed scenario is a bonus repeat.
			// With [bonus A] it is added, because 1 equals 1. With [bonus A, story B] it stays
			// hidden, because 2 doesn't equal 1.
			if(allAvailable.Count == nrOfBonusRepeatScensAvailable)
			{
				allAvailable.Add(finalScenario);	
			}
		}
		
		// With no bottleneck pending and only bonus repeats left, an unfinished campaign returns
		// an empty list. For example, [bonus A] becomes [] until cr.flagFinishedCampaign is true.
		if((finalScenario == null) &&
			(allAvailable.Count == nrOfBonusRepeatScensAvailable) &&	// all mandatories finished
			(!cr.flagFinishedCampaign)							// but campaign not yet "won"	
		)
		{
			allAvailable.Clear();			
		}
				
		return						allAvailable;
	}


	
	/// <summary>
	/// Returns issig unchanged unless this campaign's id equals "prl" ignoring case. In that case
	/// it returns 5007.
	/// </summary>
	private int GetOssig(int issig)
	{		
		if(GetId().ToLower().Equals("prl"))
		{
			issig							= 5007;
		}
		
		return	issig;
	}

	
	public FlexList GetScenariosAccomplished()
	{
		FlexList 	records					= new FlexList();
		
		for(int i=0, s=scenarioRecords.Count; i<s; i++)
		{
			ScenarioRecord						scenRec						= (ScenarioRecord) scenarioRecords[i];
			
			if(scenRec.flagAccomplished)
			{
				records.Add(scenRec);		
			}
		}
			
		
		return	records;
	}
	
	
	/// <summary>
	/// Returns the live list of all scenarios, and callers can change it.
	/// </summary>
	public FlexList GetScenarioRecords()
	{
		return	scenarioRecords;
	}
	

	/// <summary>
	/// When flagAddAfterLoading is false, a merc whose name is already listed is skipped, and a new
	/// one goes to the front. When it is true, the merc is appended with no duplicate check, so
	/// entries stay in the order they were added.
	/// </summary>
	public void AddHirableMerc(	byte classId,
								string name, 
								string displayName, 
								int charLvl, 
								int eliteLvl,
								int exp,
								bool wasBought,
								bool flagAddAfterLoading)
	{
		bool						exists		= false;
		
		if(!flagAddAfterLoading)
		{
			for(int i=0, s=hirableMercs.Count; i<s; i++)
			{
				MercRecord				rec				= (MercRecord) hirableMercs[i];
				if(rec.name.Equals(name))
				{
					exists				= true;
					break;	
				}
			}
		}
	
		if(!exists)
		{
			MercRecord						record			= new MercRecord();
			record.classId					= classId;
			record.name						= name;
			record.displayName				= displayName;
			record.lvl						= charLvl;
			record.eliteLvl					= eliteLvl;
			record.exp						= exp;
			record.wasBought				= wasBought;

			if(flagAddAfterLoading)
			{
				hirableMercs.Add(record);	
			}
			else
			{
				hirableMercs.Insert(0, record);
			}
		}
	}
	
	
	/// <summary>
	/// Removes only the first merc whose name matches exactly. An unknown name changes nothing.
	/// </summary>
	public void RemoveHirableMerc(string name)
	{
		for(int i=0, s=hirableMercs.Count; i<s; i++)
		{
			MercRecord						record		= (MercRecord) hirableMercs[i];
			if(record.name.Equals(name))
			{
				hirableMercs.RemoveAt(i);
				break;
			}
		}
	}
	
	
	public FlexList GetHirableMercs()
	{
		return	hirableMercs;
	}
	
	
	public void ResetHirableMercs()
	{
		hirableMercs.Clear();
	}

	
	/// <summary>
	/// Gives three points per accomplished scenario, so 4 scenarios give 12.
	/// </summary>
	public int GetMaxRating()
	{
		return	accomplishedScenarios * 3;		
	}
}


/// <summary>
/// Owns the full list of campaigns. Building it loads the resource file at once, so construction
/// throws if that file can't be read.
/// </summary>
public class Campaigns 
{
	protected					FlexList					vCampaigns;

	protected 					SystemRegistry 				mReg;	




	public Campaigns(SystemRegistry reg)
	{ 
		mReg					= reg;
		vCampaigns				= new FlexList();
		
		DetermineStoredCampaigns();
	}
	
	
	public FlexList GetCampaigns()
	{
		return	vCampaigns;
	}
	

	/// <summary>
	/// Searches in a straight line for an exact id match and returns null when no campaign matches.
	/// </summary>
	public CampaignRecord GetCampaignRecord(string campaignId)
	{
		CampaignRecord				record						= null;
		
		for(int i=0, s=vCampaigns.Count; i<s; i++)
		{
			record					= (CampaignRecord) vCampaigns[i];
			if(record.GetId().Equals(campaignId))
			{				
				return	record;
			}
		}	
		
		return							null;
	}
	
	
	private void DetermineStoredCampaigns()
	{	
		try
		{
			// If the asset is missing or isn't a TextAsset, textAsset is null and reading its
			// bytes throws into the catch below.
			TextAsset				textAsset							= Resources.Load("scenarios/cmps") as TextAsset;
			Stream					stream								= new MemoryStream(textAsset.bytes);
			using(BinaryReader br = new BinaryReader(stream)) 
			{
				br.BaseStream.Seek(0, SeekOrigin.Begin);			
			
				// The stream starts with a campaign count. Each campaign then has name, id, one
				// skipped int, mapName, maxLvlUnits, maxLvlScenarios, finalMessage, a scenario
				// count, and seven fields per scenario. C# evaluates arguments left to right, so
				// the reads inside each call follow the parameter order.
				int						nrOfCampaigns					= Platform.ReadJavaInt(br);
			
				for(int i=0; i<nrOfCampaigns; i++)
				{
					string				name							= Platform.ReadJavaString(br);
					string				id								= Platform.ReadJavaString(br);
					// This value is read only to keep the stream aligned with the next field.
					Platform.ReadJavaInt(br);
					CampaignRecord		cr								= new CampaignRecord(
																			name,
																			id,
																			Platform.ReadJavaString(br),
																			Platform.ReadJavaInt(br),
																			Platform.ReadJavaInt(br),
																			Platform.ReadJavaString(br));

					int					nrOfScenarios					= Platform.ReadJavaInt(br);
					for(int j=0; j<nrOfScenarios; j++)
					{
						cr.AddScenario(	
							Platform.ReadJavaInt(br),
							Platform.ReadJavaInt(br),
							Platform.ReadJavaString(br),
							Platform.ReadJavaInt(br),
							Platform.ReadJavaInt(br),
							Platform.ReadJavaInt(br),
							Platform.ReadJavaInt(br));
					}
					
					vCampaigns.Add(cr);
				}
				
				br.Close();
				
				Resources.UnloadAsset(textAsset);
			}
		}
		catch
		{
			// Any failure, including a truncated file, is replaced by this generic exception
			// naming the data path. The original exception is not attached.
			throw	new System.Exception(" Problem loading the campaign file: " + UnityEngine.Application.dataPath);
		}
	}
	
	
	/// <summary>
	/// Reports whether the id equals GameConfiguration.DEF_SCENARIO_CAMP.
	/// </summary>
	public bool IsCampScenario(int scenId)
	{
		return	(scenId == GameConfiguration.DEF_SCENARIO_CAMP);
	}
}
