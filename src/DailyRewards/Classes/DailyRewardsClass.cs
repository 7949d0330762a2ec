/*
 * Holds the count of rewarded days and the last reward time as text.
 */
namespace DailyRewards.Classes
{
	public class DailyRewardsClass
	{
		public int RewardedDays = 0;
		public string PreviewsRewarded = "0001-01-01 00:00:00";
	}
}
