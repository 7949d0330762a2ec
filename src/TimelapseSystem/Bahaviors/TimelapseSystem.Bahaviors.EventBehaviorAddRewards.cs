/*
 * Applies the rewards for one defeated enemy and fills MessageIcon and MessageText with matching
 * icon and text pairs for display. After the tutorial ends, at most one loot item drops: the first
 * one in LootItems whose roll passes its DropChance. Coins, with an ad bonus, and bricks go
 * straight into the player's parameters. Kills, and coins divided by 100, are tallied in
 * TimelapseInfoStorage when it exists.
 */
using System;
using System.Collections.Generic;
using AppMetricaStratum;
using ADS;
using Audio;
using HelpersScript;
using InventorySystem;
using UnityEngine;
using static Characters.Enemy.EnemyMain;

namespace TimelapseSystem.Bahaviors
{
	public class EventBehaviorAddRewards
	{
		public static void Add(EnemyInfoClass EnemyInfo, List<string> MessageIcon, List<string> MessageText)
		{
			// The caller's earlier messages are discarded; each reward then adds one icon and one
			// text, so their indexes stay paired.
			MessageIcon.Clear();
			MessageText.Clear();
			if (TutorialSystem.TutorialSystemUpdater.Instance.TutorialEnd)
			{
				if (EnemyInfo.Parameters.LootItems.Count > 0)
				{
					for (int i = 0; i < EnemyInfo.Parameters.LootItems.Count; i++)
					{
						if (AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(EnemyInfo.Parameters.LootItems[i]))
						{
							// The roll is 0 to 100, so a DropChance of 30 drops on 31 of the 101
							// values, and 0 still drops on a roll of 0.
							int Percent = UnityEngine.Random.Range(0, 101);
							if (Percent <= AppSettings.SettingsGlobal.Instance.ItemsDictionary[EnemyInfo.Parameters.LootItems[i]].DropChance)
							{
								InventorySystem.Classes.ItemClass inventoryItem = AppSettings.SettingsGlobal.Instance.ItemsDictionary[EnemyInfo.Parameters.LootItems[i]];
								InventoryMain.AddItem(EnemyInfo.Parameters.LootItems[i],inventoryItem.ItemCount);
								MessageIcon.Add("ItemsIcons/"+inventoryItem.ItemIcon);
								MessageText.Add(TranslationEngine.Instance.Trans[inventoryItem.Localaise_Name]);
								break;
							}
						}
					}
				}
			}
			if (EnemyInfo.Parameters.CharParametes.Coins > 0 )
			{
				// Integer arithmetic divides first: 250 coins with a MoneyRewards times AdBonus
				// product of 10 gives 250 + 2 * 10 = 270, and values under 100 get no bonus.
				int coins = EnemyInfo.Parameters.CharParametes.Coins + EnemyInfo.Parameters.CharParametes.Coins / 100 * (ADS.ADSMain.ADSData.MoneyRewards * AppSettings.SettingsGlobal.Instance.AdBonus);
				Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins += coins;
				MessageIcon.Add("UI/CoinsBonusIcon");
				// The label shows coins divided by 100, e.g. 270 becomes 2, before the K
				// formatting.
				MessageText.Add("+" + HelpersScript.NumToText.NumberToTextConversion(Mathf.RoundToInt(coins / 100), NumToText.NumConversion.K));

				if (TimelapseInfoStorage.Instance)
				{
					if (TimelapseInfoStorage.Instance.Storage.ContainsKey("AllCoins"))
					{
						// Storage holds boxed values, so the cast needs an int stored under this
						// key.
						TimelapseInfoStorage.Instance.Storage["AllCoins"] = (int)TimelapseInfoStorage.Instance.Storage["AllCoins"] + coins / 100;
					}
					else
					{
						TimelapseInfoStorage.Instance.Storage.Add("AllCoins",coins / 100);
					}
				}
			}
			if(EnemyInfo.Parameters.CharParametes.Bricks > 0)
			{
				Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks += EnemyInfo.Parameters.CharParametes.Bricks;
				MessageIcon.Add("UI/Bricks_1");
				MessageText.Add("+" + EnemyInfo.Parameters.CharParametes.Bricks);
			}
			Dictionary<string, object> EventKill = new Dictionary<string, object>();
			EventKill.Add("MonsterKill","id_"+EnemyInfo.ID);
			AppMetricaStratum.am_Stratum.Event("InGame",EventKill);

			if (TimelapseInfoStorage.Instance)
			{
				if (TimelapseInfoStorage.Instance.Storage.ContainsKey("AllKills"))
				{
					TimelapseInfoStorage.Instance.Storage["AllKills"] = (int)TimelapseInfoStorage.Instance.Storage["AllKills"] + 1;
				}
				else
				{
					TimelapseInfoStorage.Instance.Storage.Add("AllKills",1);
				}
			}
		}
	}
}
