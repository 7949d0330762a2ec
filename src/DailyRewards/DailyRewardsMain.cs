/*
 * Grants a daily mana reward on a seven-day cycle. CheckReward loads the saved streak, measures
 * the UTC hours since the last reward, and then saves the state and the character parameters. UI
 * must be set before the call, as DailyRewardsUpdater.Start does.
 */
using System;
using UnityEngine;
using System.Globalization;

using DailyRewards.UI;
using AppSettings;
using ResourcesLoader;
using Characters;
using DailyRewards.Classes;

namespace DailyRewards
{
	public class DailyRewardsMain
	{
		public static DailyRewardsUpdater UI = null;

		public static DailyRewardsClass DailyRewards = new DailyRewardsClass();

		public static void CheckReward()
		{
			if (PlayerPrefsLoader.HasKey("DailyRewards"))
			{
				DailyRewards = JsonUtility.FromJson<DailyRewardsClass>(PlayerPrefsLoader.GetString("DailyRewards"));
			}
			DateTime now = DateTime.UtcNow;
			DateTime rewardTime = DateTime.ParseExact(DailyRewards.PreviewsRewarded, SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
			TimeSpan internal_diff = now.Subtract(rewardTime);
			// From 24 to 48 hours the reward is due. Past 48 hours the streak restarts at day 0
			// with no reward, and under 24 hours nothing changes. At RewardedDays 6,
			// RewardsForDays[6] is granted and the index wraps to 0.
			if (internal_diff.TotalHours >= 24.0 && internal_diff.TotalHours <= 48.0)
			{
				// OpenReward is called before the index advances, so the panel shows the amount
				// being granted.
				UI.OpenReward();
				CharactersStorage.Instance.PlayerCharParams.CharParametes.Mana += UI.RewardsForDays[DailyRewards.RewardedDays];
				DailyRewards.PreviewsRewarded = now.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
				if (DailyRewards.RewardedDays == 6)
				{
					DailyRewards.RewardedDays = 0;
				}
				else
				{
					DailyRewards.RewardedDays++;
				}
			}
			else if (internal_diff.TotalHours > 48.0)
			{
				DailyRewards.PreviewsRewarded = now.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
				DailyRewards.RewardedDays = 0;
			}
			PlayerPrefsLoader.SetString("DailyRewards", JsonUtility.ToJson(DailyRewards));
			CharactersStorage.SaveLocalCharParameters(false);
		}
	}
}
