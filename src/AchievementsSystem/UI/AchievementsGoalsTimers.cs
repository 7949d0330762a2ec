using AppSettings;
using HelpersScript;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AchievementsSystem.UI
{
	public class AchievementsGoalsTimers : MonoBehaviour
	{
		public CanvasGroup CG;

		public Transform Content;

		public GoalsTimersItem Prefab;

		private List<GoalsTimersItem> LoadGOs = new List<GoalsTimersItem>();

		private void Awake()
		{
			// Registers this panel on AchievementsMain so LoadData can be called from outside;
			// only the last instance to wake is kept.
			AchievementsMain.GoalsTimer = this;
		}

		private void Start()
		{
			// Starts hidden; LoadData shows the panel only when at least one temporary goal
			// exists.
			CG.alpha = 0f;
			CG.interactable = false;
			CG.blocksRaycasts = false;
			StartCoroutine(Updater());
		}

		private IEnumerator Updater()
		{
			while (true)
			{
				for (int i = 0; i < CorroutineHelper.Skiper(5f, true); i++)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// Fills one row per temporary goal, reusing rows from LoadGOs in order and creating new
		/// ones only when the pool is short.
		/// </summary>
		public void LoadData()
		{
			GameObject gameObject = Prefab.gameObject;
			bool flag = false;
			int num = 0;
			for (int i = 0; i < AchievementsMain.CurrentPrefs.Acivements.Count; i++)
			{
				if (!AchievementsMain.CurrentPrefs.Acivements[i].Tmp)
				{
					continue;
				}
				num++;
				flag = true;
				GoalsTimersItem goalsTimersItem = null;
				// num is the 1-based count of temporary goals seen so far, so row num-1 is reused
				// while the pool holds enough rows.
				if (LoadGOs.Count >= num)
				{
					goalsTimersItem = LoadGOs[num - 1];
					goalsTimersItem.gameObject.SetActive(true);
				}
				else
				{
					GameObject gameObject2 = Object.Instantiate(gameObject, gameObject.transform.position, gameObject.transform.rotation);
					gameObject2.transform.parent = Content;
					gameObject2.transform.localScale = Vector3.one;
					gameObject2.SetActive(true);
					goalsTimersItem = gameObject2.GetComponent<GoalsTimersItem>();
					LoadGOs.Add(goalsTimersItem);
				}
				goalsTimersItem.Achievement = AchievementsMain.CurrentPrefs.Acivements[i];
				if (AchievementsMain.CurrentPrefs.Acivements[i].Type == Classes.AchievementsPrefs.AcivementType.MonsterKill)
				{
					string text = TranslationEngine.Instance.Trans["Achive_Timers_mKills"];
					string text2 = TranslationEngine.Instance.Trans[SettingsGlobal.Instance.EnemyDictionary[AchievementsMain.CurrentPrefs.Acivements[i].ID].Parameters.Name];
					text = text.Replace("%name%", text2);
					goalsTimersItem.Label.text = text;
				}
				else if (AchievementsMain.CurrentPrefs.Acivements[i].Type == Classes.AchievementsPrefs.AcivementType.Kills)
				{
					string text3 = TranslationEngine.Instance.Trans["Achive_Timers_Kills"];
					goalsTimersItem.Label.text = text3;
				}
				else if (AchievementsMain.CurrentPrefs.Acivements[i].Type == Classes.AchievementsPrefs.AcivementType.DistanceAll)
				{
					string text4 = TranslationEngine.Instance.Trans["Achive_Timers_Dist"];
					// TmpG is integer-divided by 100 before rounding, so 12345 shows as 123; the
					// rounding never changes the value.
					text4 = text4.Replace("%dist%", Mathf.RoundToInt(AchievementsMain.CurrentPrefs.Acivements[i].TmpG / 100).ToString());
					goalsTimersItem.Label.text = text4;
				}
				else if (AchievementsMain.CurrentPrefs.Acivements[i].Type == Classes.AchievementsPrefs.AcivementType.ArenaWins)
				{
					string text5 = TranslationEngine.Instance.Trans["Achive_Timers_ArenaWins"];
					goalsTimersItem.Label.text = text5;
				}
			}
			// Rows beyond the current temporary count are hidden, not destroyed, so a later call
			// with more goals can reuse them.
			if (LoadGOs.Count > num)
			{
				for (int j = num; j < LoadGOs.Count; j++)
				{
					LoadGOs[j].gameObject.SetActive(false);
				}
			}
			if (!flag)
			{
				CG.alpha = 0f;
				CG.interactable = false;
				CG.blocksRaycasts = false;
			}
			else
			{
				CG.alpha = 1f;
				// The panel is shown but never takes input or blocks clicks.
				CG.interactable = false;
				CG.blocksRaycasts = false;
			}
		}
	}
}
