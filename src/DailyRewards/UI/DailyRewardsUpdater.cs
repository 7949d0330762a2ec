/*
 * Reward popup that registers itself as DailyRewardsMain.UI and runs a reward check on Start and
 * whenever the app regains focus. OpenReward fills the counters and sets Show. Update then shows
 * the panel and grows it to full scale, or hides it and shrinks it to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using DailyRewards;

namespace DailyRewards.UI
{
	public class DailyRewardsUpdater : MonoBehaviour
	{
		public Transform Trans;

		public CanvasGroup Canvas;

		public Text CurrentRewardCounter;

		public Text NextRewardCounter;

		/// <summary>
		/// Indexed by RewardedDays from 0 to 6, so at least seven entries are needed.
		/// </summary>
		public List<int> RewardsForDays = new List<int>();

		private bool Show;

		private void Start()
		{
			DailyRewardsMain.UI = this;
			DailyRewardsMain.CheckReward();
		}

		private void Update()
		{
			if (Show)
			{
				if (Canvas.alpha == 0f)
				{
					Canvas.alpha = 1f;
				}
				if (!Canvas.interactable)
				{
					Canvas.interactable = true;
				}
				if (!Canvas.blocksRaycasts)
				{
					Canvas.blocksRaycasts = true;
				}
				if (Trans.localScale != Vector3.one)
				{
					// At 5 units per second, MoveTowards takes each scale axis from 0 to 1 in
					// about 0.2 seconds.
					Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.one, Time.deltaTime * 5f);
				}
			}
			if (!Show)
			{
				if (Canvas.alpha == 1f)
				{
					Canvas.alpha = 0f;
				}
				if (Canvas.interactable)
				{
					Canvas.interactable = false;
				}
				if (Canvas.blocksRaycasts)
				{
					Canvas.blocksRaycasts = false;
				}
				if (Trans.localScale != Vector3.zero)
				{
					Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.zero, Time.deltaTime * 5f);
				}
			}
		}

		public void OpenReward()
		{
			CurrentRewardCounter.text = RewardsForDays[DailyRewardsMain.DailyRewards.RewardedDays].ToString();
			// Day 6 is the last of the cycle, so the next reward shown is day 0's.
			if (DailyRewardsMain.DailyRewards.RewardedDays < 6)
			{
				NextRewardCounter.text = RewardsForDays[DailyRewardsMain.DailyRewards.RewardedDays + 1].ToString();
			}
			else
			{
				NextRewardCounter.text = RewardsForDays[0].ToString();
			}
			Show = true;
		}

		public void CloseReward()
		{
			Show = false;
		}

		private void OnApplicationFocus(bool hasFocus)
		{
			if (hasFocus)
			{
				DailyRewardsMain.CheckReward();
			}
		}
	}
}
