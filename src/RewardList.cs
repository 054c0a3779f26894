/*
 * Keeps Reward objects in the order they are added. Three Add overloads fill different sets of
 * fields, and the indexer casts each stored entry back to Reward.
 */
using UnityEngine;

public class RewardList
{
	private						FlexList					rewards;		

	public RewardList()
	{
		rewards						= new FlexList();
	}
	

	public void Add(int rewardType, int subType, int lvlAmount, string info)
	{
		Reward								aReward			= new Reward();
		aReward.type							= rewardType;
		aReward.subType							= subType;
		aReward.lvlAmount						= lvlAmount;
		aReward.info							= info;
		
		rewards.Add(aReward);
	}


	/// <summary>
	/// info is not set here, so it keeps Reward's default.
	/// </summary>
	public void Add(int rewardType, int subType, int lvlAmount)
	{
		Reward								aReward			= new Reward();
		aReward.type							= rewardType;
		aReward.subType							= subType;
		aReward.lvlAmount						= lvlAmount;
		
		rewards.Add(aReward);
	}


	/// <summary>
	/// For rewards that carry only text, subType and lvlAmount are set to 0.
	/// </summary>
	public void Add(int rewardType, string info)
	{
		Reward								aReward			= new Reward();
		aReward.type							= rewardType;
		aReward.subType							= 0;
		aReward.lvlAmount						= 0;
		aReward.info							= info;
		
		rewards.Add(aReward);
	}


	public void Clear()
	{
		rewards.Clear();
	}
	

	public int Count
	{
		get	{	return	rewards.Count;		}
	}
	
	
	/// <summary>
	/// Reads the entry at the given position in insertion order and casts it to Reward.
	/// </summary>
	public Reward this[int index]
	{
		get	{	return	(Reward) rewards[index];		}
	}
}
