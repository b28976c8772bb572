/*
 * Pairs a cash and an sp amount, fixed when the object is constructed.
 */
using UnityEngine;

public class Reward
{		
	public Reward (int cash, int sp)
	{
		this.cash = cash;
		this.sp = sp;
	}

	public int cash {get; private set;}
	public int sp {get; private set;}
}
