/*
 * Describes one objective: serialized pool settings plus runtime state (targets, race, start
 * level) that ObjManager fills in. Daily objectives pay energy and others gold, both growing with
 * the start level. GetFormatedDescription fills a localized template's placeholders and, for
 * dailies, appends the race.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ObjectiveHolder
{
	public enum ObjectiveGroupType { Daily, Social, Main }
	public int value1 { get; set;}
	public int value2 { get; set;}
	public int MinLevel;
	public ObjManager.ObjTypes Type;
	public float ValueConst, ValueDivider;
	public ObjectiveGroupType ObjectiveType = ObjectiveGroupType.Main;
	public RaceTypes eggRaceValue { get; set;}

	public enum RewardTypes { Gold, Energy }
	public RewardTypes RewardType 
	{ 
		get 
		{
			return ObjectiveType == ObjectiveGroupType.Daily ? RewardTypes.Energy : RewardTypes.Gold;
		}
	}

	public int LevelStarted { get; set;}
	public long ObjectiveStartTime { get; set;}

	public int Reward 
	{ 
		get 
		{ 
			if(ObjectiveType == ObjectiveGroupType.Daily)
			{
				// Rounds the level's tens up. Example: level 19 gives 5+2 = 7.
				return 5 + Mathf.CeilToInt(LevelStarted / 10f);
			}
			else
			{
				// The level is offset by one and floored to tens. Example: 19 gives 20, so base
				// 120 pays 2400; 8 gives 0, so base 100 pays 2000.
				int rewardBase = 100 + (LevelStarted + 1) / 10 * 10;
				return rewardBase * 20;
			}
		}
	}

	public string GetFormatedDescription()
	{
		string description = Localization.Get(Type.ToString());
		description = description.Replace("{value1}", value1.ToString());

		description = description.Replace("{value2}", value2.ToString());

		description = description.Replace("{eggRaceValue}", Localization.Get(eggRaceValue.ToString()));
		
		if(ObjectiveType == ObjectiveGroupType.Daily)
		{
			description = string.Format(Localization.Get("{0} with a {1} egg!"), description, Localization.Get(eggRaceValue.ToString()));
		}
		
		return description;
	}

}
