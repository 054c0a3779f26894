/*
 * Pairs a chest content type code with an amount.
 */
using UnityEngine;


public class ChestContent 
{
	public int				type;
	public int				amount;
	
	
	public ChestContent(int _type, int _amount)
	{
		type				= _type;
		amount				= _amount;
	}
}
