/*
 * Registers itself with AchievementsMain as GoalsTimer. When LoadData is called, it builds one
 * label row for each temporary (Tmp) entry in AchievementsMain.CurrentPrefs. Pooled rows are
 * reused before new ones are instantiated from Prefab under Content, and rows beyond the current
 * count are hidden. The canvas group becomes visible only when at least one temporary goal exists,
 * and it is never made interactive. The Updater coroutine loops forever, waiting a number of
 * frames given by CorroutineHelper.Skiper, and does nothing else between the waits.
 */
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

		/// <summary>
		/// Row pool in list order: index k holds the row for the (k+1)th temporary goal met in
		/// Acivements. Rows are kept and hidden rather than destroyed.
		/// </summary>
		private List<GoalsTimersItem> LoadGOs = new List<GoalsTimersItem>();

		private void Awake()
		{
			AchievementsMain.GoalsTimer = this;
		}

		private void Start()
		{
			// The panel starts hidden and non-blocking. Only LoadData can make it visible.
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

		public void LoadData()
		{
			GameObject prefab = Prefab.gameObject;
			bool hasTmpGoals = false;
			int tmpCount = 0;
			for (int i = 0; i < AchievementsMain.CurrentPrefs.Acivements.Count; i++)
			{
				if (!AchievementsMain.CurrentPrefs.Acivements[i].Tmp)
				{
					continue;
				}
				tmpCount++;
				hasTmpGoals = true;
				GoalsTimersItem goalsTimersItem = null;
				// tmpCount is the 1-based count of temporary goals seen so far, so row tmpCount-1 is
				// reused while the pool holds enough rows.
				if (LoadGOs.Count >= tmpCount)
				{
					goalsTimersItem = LoadGOs[tmpCount - 1];
					goalsTimersItem.gameObject.SetActive(true);
				}
				else
				{
					GameObject row = Object.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
					row.transform.parent = Content;
					row.transform.localScale = Vector3.one;
					row.SetActive(true);
					goalsTimersItem = row.GetComponent<GoalsTimersItem>();
					LoadGOs.Add(goalsTimersItem);
				}
				goalsTimersItem.Achievement = AchievementsMain.CurrentPrefs.Acivements[i];
				if (AchievementsMain.CurrentPrefs.Acivements[i].Type == Classes.AchievementsPrefs.AcivementType.MonsterKill)
				{
					string text = TranslationEngine.Instance.Trans["Achive_Timers_mKills"];
					// The entry's ID is used as a key into EnemyDictionary. The enemy's Name is
					// then a second translation key whose result replaces %name%.
					string enemyName = TranslationEngine.Instance.Trans[SettingsGlobal.Instance.EnemyDictionary[AchievementsMain.CurrentPrefs.Acivements[i].ID].Parameters.Name];
					text = text.Replace("%name%", enemyName);
					goalsTimersItem.Label.text = text;
				}
				else if (AchievementsMain.CurrentPrefs.Acivements[i].Type == Classes.AchievementsPrefs.AcivementType.Kills)
				{
					goalsTimersItem.Label.text = TranslationEngine.Instance.Trans["Achive_Timers_Kills"];
				}
				else if (AchievementsMain.CurrentPrefs.Acivements[i].Type == Classes.AchievementsPrefs.AcivementType.DistanceAll)
				{
					string text = TranslationEngine.Instance.Trans["Achive_Timers_Dist"];
					// TmpG / 100 is integer division before rounding, so TmpG 12345 shows as 123.
					text = text.Replace("%dist%", Mathf.RoundToInt(AchievementsMain.CurrentPrefs.Acivements[i].TmpG / 100).ToString());
					goalsTimersItem.Label.text = text;
				}
				else if (AchievementsMain.CurrentPrefs.Acivements[i].Type == Classes.AchievementsPrefs.AcivementType.ArenaWins)
				{
					goalsTimersItem.Label.text = TranslationEngine.Instance.Trans["Achive_Timers_ArenaWins"];
				}
			}
			// Hides rows left over from an earlier call that had more temporary goals. For
			// example, with 3 pooled rows and 1 goal now, rows 1 and 2 are deactivated.
			if (LoadGOs.Count > tmpCount)
			{
				for (int j = tmpCount; j < LoadGOs.Count; j++)
				{
					LoadGOs[j].gameObject.SetActive(false);
				}
			}
			if (!hasTmpGoals)
			{
				CG.alpha = 0f;
				CG.interactable = false;
				CG.blocksRaycasts = false;
			}
			else
			{
				// Visible but never interactive or raycast-blocking, so the panel works only as a
				// display.
				CG.alpha = 1f;
				CG.interactable = false;
				CG.blocksRaycasts = false;
			}
		}
	}
}
