/*
 * Describes a goal of creating outfits. Subscribe and Unsubscribe attach no handler, so nothing in
 * this class reports progress toward it.
 */
using UnityEngine;

public class CreateOutfitsGoal : Goal
{
	public override string Description
	{
		get
		{
			string _description = string.Empty;

			if (Quantity == 1)
			{
				_description = "Create an outfit!";
			}
			else
			{
				_description = "Create " + Quantity + " outfits!"; 
			}

			return _description;
		}
	}

	public override void Subscribe()
	{
		
	}

	public override void Unsubscribe()
	{

	}
}
