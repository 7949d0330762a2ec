/*
 * Grants offline rewards once at least an hour has passed since TimelapseMain.LastEventOccured.
 * The player's current city is found from their distance and walking direction, a random number of
 * kills is split among that city's common enemies, and their coin values are added to the player.
 * BackgroundRewardUpdater then opens with the kill list and the coin total divided by 100. Under
 * an hour, nothing changes.
 */
using System;
using System.Collections.Generic;
using Audio;
using Characters;
using Characters.Enemy;
using HelpersScript;
using InventorySystem;
using UI.BackgroundReward;
using UnityEngine;

namespace TimelapseSystem.Bahaviors
{
	public class BackgroundEventBehavior
	{
		public static void EventOccured ()
		{
			TimeSpan TimeAway = DateTime.UtcNow.Subtract(TimelapseMain.LastEventOccured);
			if (TimeAway.TotalHours >= 1)
			{
				int CityID = 0;
				// Walking forward, the player belongs to the next city once past the midpoint
				// between two neighbours; walking back, the midpoint splits the two. Example:
				// cities at 0 and 100, midpoint 50: forward at 40 stops with the first city,
				// forward at 60 takes the second, back at 40 takes the first, back at 60 takes the
				// second.
				for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesList.Count; i++) 
				{
					if (i > 0)
					{
						if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
						{
							int CityDist1 = AppSettings.SettingsGlobal.Instance.CitiesList[i-1].DistanceFromStart;
							int CityDist2 = AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart;
							// Integer division, so cities at 0 and 101 give a midpoint of 50.
							int BetwCities = (CityDist2 - CityDist1) / 2 + CityDist1;
							if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < BetwCities)
							{
								break;
							}
							else
							{
								if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= BetwCities && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= CityDist2)
								{
									CityID = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
									break;
								}
							}
						}
						else
						{
							if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
							{
								
								int CityDist1 = AppSettings.SettingsGlobal.Instance.CitiesList[i-1].DistanceFromStart;
								int CityDist2 = AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart;
								int BetwCities = (CityDist2 - CityDist1) / 2 + CityDist1;
								if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > BetwCities && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < CityDist2)
								{
									CityID = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
									break;
								}
								else
								{
									if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= BetwCities && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > CityDist1)
									{
										CityID = AppSettings.SettingsGlobal.Instance.CitiesList[i-1].ID;
										break;
									}
								}
							}
						}
					}
					// When no branch breaks, the last city whose distance is at or below the
					// player's is kept.
					if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
					{
						CityID = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
					}
				}
				// Convert.ToInt32 rounds to the nearest integer, so 1.6 hours counts as 2, and the
				// cap keeps the count at 6 or less.
				int TotalHoursConvert = Convert.ToInt32(TimeAway.TotalHours);
				if (TotalHoursConvert > 6)
				{
					TotalHoursConvert = 6;
				}
				// The integer Range excludes its maximum: 6 hours gives 18 to 59 monsters.
				int MonsterCount = UnityEngine.Random.Range(TotalHoursConvert*3, TotalHoursConvert*10);
				Dictionary<int,int> MonsterList = new Dictionary<int, int>();
				for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityID].EnemiesInArea.Count; i++) 
				{
					if (AppSettings.SettingsGlobal.Instance.EnemyDictionary.ContainsKey(AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityID].EnemiesInArea[i]))
					{
						if (AppSettings.SettingsGlobal.Instance.EnemyDictionary[AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityID].EnemiesInArea[i]].ChanceToMeet > 15)
						{
							// Only enemies present in EnemyDictionary with ChanceToMeet above 15
							// get a share. Example: a pool of 20 and a roll of 7 leaves 13 for the
							// next enemy, and the loop stops once the pool reaches 0.
							int ItemMonsterCount = UnityEngine.Random.Range(1, MonsterCount);
							MonsterCount -= ItemMonsterCount;
							if (ItemMonsterCount > 0)
							{
								MonsterList.Add(AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityID].EnemiesInArea[i],ItemMonsterCount);
							}
							if (MonsterCount <= 0)
							{
								break;
							}
						}
					}
				}
				int Coins = 0;
				foreach (KeyValuePair<int, int> entry in MonsterList)
				{
					Coins += AppSettings.SettingsGlobal.Instance.EnemyDictionary[entry.Key].Parameters.CharParametes.Coins * entry.Value;
				}
				// The player receives the full coin sum, while the reward window is shown the sum
				// divided by 100.
				CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins += Coins;
				BackgroundRewardUpdater.Instance.Open(MonsterList,Coins / 100);
			}
		}
	}
}
