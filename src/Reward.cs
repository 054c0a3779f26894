/*
 * Describes one reward by a TYPE_ code and turns it into display text and a colour. GetText looks
 * up items and class specifications through the SystemRegistry passed in. GetColor does so only
 * for item rewards.
 */
using UnityEngine;

public class Reward
{
	public const		int							TYPE_NONE							= 0;
	public const		int							TYPE_SILVER							= 1;
	public const		int							TYPE_ITEM							= 2;
	public const		int							TYPE_COMPANION						= 3;
	public const		int						TYPE_MERCENARY_ALWAYS		= 4;
	public const		int						TYPE_MERCENARY_SURVIVOR		= 5;		
	public const		int						TYPE_INFO							= 6;	
	public				int						type;
	/// <summary>
	/// The meaning depends on type. For items, subType is the item kind and lvlAmount its level.
	/// For companions and mercenaries, they are the class id and level. For silver, lvlAmount is
	/// the amount.
	/// </summary>
	public				int						subType;
	public				int						lvlAmount;
	public				string						info							= string.Empty;

	
	public Reward()
	{
	}


	public string GetText(SystemRegistry reg)
	{
		string			result				= string.Empty;
		CharClassSpecification ccs			= null;

		switch(type)
		{
			case	TYPE_NONE:
				result							= "None";
				break;
				
			case	TYPE_SILVER:
				result							=(lvlAmount + " Silver");
				break;

			case	TYPE_ITEM:
				Item		item			= reg.items.GetItem((byte) subType, (byte) lvlAmount);
				result						= item.name;
				break;
			
			case	TYPE_COMPANION:
				if(lvlAmount == 0)
				{
					// A level of 0 means the ally pool's average level. That value is written back
					// into lvlAmount, so later calls show the same level. With an average of 7,
					// the text ends "Lvl 7".
					lvlAmount				= reg.allyPool.GetAverageLvl();
				}
				
				// A companion with no class shows info in place of a class name and level.
				if(subType == CharClassIds.CLASS_ID_NONE)
				{
					result					= "Ally ~ " + info;
				}
				else
				{
					ccs						= CharFactory.GetCharClassSpecification(reg, (byte) subType);
					result					= "Ally ~ " + ccs.className + " Lvl " + lvlAmount;
				}
				break;
			
			case	TYPE_MERCENARY_ALWAYS:
				if(lvlAmount == 0)
				{
					lvlAmount				= reg.allyPool.GetAverageLvl();
				}				
				ccs								= CharFactory.GetCharClassSpecification(reg, (byte) subType);
				result							= "Merc ~ " + ccs.className + " Lvl " + lvlAmount;
				break;
			case	TYPE_MERCENARY_SURVIVOR:
				if(lvlAmount == 0)
				{
					lvlAmount				= reg.allyPool.GetAverageLvl();
				}				
				ccs								= CharFactory.GetCharClassSpecification(reg, (byte) subType);
				// Only the survivor variant adds "(padlock)". Otherwise it matches
				// TYPE_MERCENARY_ALWAYS.
				result							= "Merc ~ " + ccs.className + " Lvl " + lvlAmount + " (padlock)";
				break;
				
			case	TYPE_INFO:
				result						= info;
				break;
				
			// An unknown type gives an empty string.
			default:
				break;
		}
		
		return	result;
	}


	public int GetColor(SystemRegistry reg)
	{
		if(type == TYPE_ITEM)
		{
			Item		item				= reg.items.GetItem((byte) subType, (byte) lvlAmount);
			
			int			color				= item.GetColor();
			
			// Utility-coloured items are mapped to 0, the same value that non-item rewards return.
			if(color == FontColor.COLOR_UTILITY)
			{
				color						= 0;
			}
			
			return	color;
		}
		
		return	0;
	}
}
