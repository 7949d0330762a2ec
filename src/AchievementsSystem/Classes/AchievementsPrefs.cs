/*
 * Holds the serializable achievement list that the UI scripts read. Each entry carries a type, an
 * ID, a reward kind and amount, progress in Value, and the Tmp and Received flags that the list
 * and timer panels check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AchievementsSystem.Classes
{
	[Serializable]
	public class AchievementsPrefs
	{
		public enum AcivementType
		{
			Distance,
			CityAchive,
			MonsterKill,
			Kills,
			DistanceAll,
			TowerHeight,
			ArenaLeague,
			ArenaWins
		}

		public enum RewardType
		{
			Bricks,
			Coins,
			Emeralds
		}

		[Serializable]
		public class AchivementClass
		{
			public AcivementType Type;

			public int ID;

			public RewardType rType;

			public int rValue = 1;

			public bool Tmp;

			public string End = "0";

			public int Value;

			public int TmpG;

			/// <summary>
			/// Starts true. The UI shows the red claim prompt only when this is false.
			/// </summary>
			public bool Received = true;

			public int NotReceived;
		}

		public List<AchivementClass> Acivements = new List<AchivementClass>();
	}
}
