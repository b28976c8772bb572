/*
 * Holds the coin and card rewards given per level, filled from parsed plist entries and looked up
 * by level number.
 */
using System.Collections.Generic;

public class LevelUpReward
{
	public LevelUpReward ()
	{
	}

	public int Coins {get; set;}
	public int Cards {get; set;}
}

public class LevelUpManager
{
	protected Dictionary<int, LevelUpReward> _rewards = new Dictionary<int, LevelUpReward>();

	public LevelUpManager ()
	{
	}

	public bool IsNewClientsAvailable {get; set;}

	/// <summary>
	/// Each entry needs int coins, cards and levelRequired values; a levelRequired seen before
	/// throws from Add.
	/// </summary>
	public void ParseLevelRewardFromPlist(List<object> levelsList)
	{
		foreach(var levelObj in levelsList) {
			Dictionary<string, object> level = (Dictionary<string, object>)levelObj;

			var reward      = new LevelUpReward ();
			reward.Coins    = (int)level["coins"];
			reward.Cards    = (int)level["cards"];
			_rewards.Add ((int)level["levelRequired"], reward);
		}
	}

	public LevelUpReward GetLevelReward(int num)
	{
		if (_rewards.ContainsKey (num))
		{
			return _rewards[num];
		}
		return null;
	}
}
