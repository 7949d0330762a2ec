/*
 * Fills the achievements list from AchievementsMain.CurrentPrefs. OpenAchievements hides the
 * scroll view behind a loading object, refreshes temporary goals, writes the countdown to the next
 * goal cycle, recycles rows through two pools, and calls one Load*Achive method per entry type.
 * Each Load method sets the label, the reward sprite and the progress bar. Update reveals the list
 * once LoadingTimer, reset to 2 seconds on each open, runs out. Every Load method ends alike: an
 * unclaimed reward turns the bar red and full and shows the claim prompt.
 */
using AppSettings;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace AchievementsSystem.UI
{
	public class AchievementsUpdater : MonoBehaviour
	{
		public AchievementsItem ItemPrefab;

		public Transform ContentObject;

		public CanvasGroup ThisCanvas;

		public Text NewGoalsTimer;

		public CanvasGroup ScrollViewCanvas;

		public GameObject LoadingObject;

		/// <summary>
		/// Rows in use for the list now shown. At the start of each OpenAchievements they all move
		/// into DisableItemElementsPool.
		/// </summary>
		public List<AchievementsItem> ItemElementsPool = new List<AchievementsItem>();

		/// <summary>
		/// Hidden rows waiting for reuse. They are taken from the front before any new row is
		/// instantiated.
		/// </summary>
		public List<AchievementsItem> DisableItemElementsPool = new List<AchievementsItem>();

		public Color FillNormalColor = Color.blue;

		/// <summary>
		/// Seconds left before Update reveals the list. It starts at 2, so the loading object also
		/// covers the first frames.
		/// </summary>
		private float LoadingTimer = 2f;

		private static bool ActiveFrame = false;

		private void Awake()
		{
			AchievementsMain.UI = this;
		}

		private void LateUpdate()
		{
			ActiveFrame = false;
		}

		private void OnDisable()
		{
			ActiveFrame = false;
		}

		/// <summary>
		/// Counts LoadingTimer down each frame. At or below zero it shows the scroll view (only
		/// while its alpha is exactly 0) and hides the loading object, so later frames only repeat
		/// cheap checks.
		/// </summary>
		private void Update()
		{
			if (LoadingTimer > 0f)
			{
				LoadingTimer -= Time.deltaTime;
			}
			if (LoadingTimer <= 0f)
			{
				if (ScrollViewCanvas.alpha == 0f)
				{
					ScrollViewCanvas.alpha = 1f;
					ScrollViewCanvas.interactable = true;
					ScrollViewCanvas.blocksRaycasts = true;
				}
				if (LoadingObject.activeSelf)
				{
					LoadingObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Does nothing unless the object is active, active in the hierarchy and its canvas is
		/// visible. In the scene with build index 3 it also needs force set to true.
		/// </summary>
		public void OpenAchievements(bool force = false)
		{
			if (!base.gameObject.activeSelf)
			{
				return;
			}
			if (!base.gameObject.activeInHierarchy)
			{
				return;
			}
			if (ThisCanvas.alpha == 0f)
			{
				return;
			}
			if (base.gameObject.activeSelf && !force && SceneManager.GetActiveScene().buildIndex == 3)
			{
				return;
			}
			ScrollViewCanvas.alpha = 0f;
			ScrollViewCanvas.interactable = false;
			ScrollViewCanvas.blocksRaycasts = false;
			LoadingObject.SetActive(true);
			LoadingTimer = 2f;
			// Prefs are loaded on first use only. GenerateTempAchivements runs on every open,
			// before any row is built.
			if (AchievementsMain.CurrentPrefs == null)
			{
				AchievementsMain.LoadAchivements();
			}
			AchievementsMain.GenerateTempAchivements();
			if (PlayerPrefsLoader.HasKey("TmpAchivesCycle"))
			{
				// The cycle start is stored as a string in DefaultDateTimeStringFormat and parsed
				// with the invariant culture; a stored value in another format makes ParseExact
				// throw. The next cycle is 4 hours later. If that moment has already passed, the
				// timer text keeps its previous value.
				DateTime cycleStart = DateTime.ParseExact(PlayerPrefsLoader.GetString("TmpAchivesCycle"), SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
				DateTime nextCycle = cycleStart.AddHours(4.0);
				if (DateTime.Compare(nextCycle, DateTime.UtcNow) > 0)
				{
					TimeSpan timeSpan = nextCycle.Subtract(DateTime.UtcNow);
					NewGoalsTimer.text = TranslationEngine.Instance.Trans["UI_Next_NewTmpAchives"] + " ";
					// Under a minute, the whole text, prefix included, is replaced by "<1m".
					// Otherwise, with 2 h 5 m left, the prefix gets "2 " plus the plural hours
					// text, " : ", then "5 " plus the plural minutes text. With 0 hours the hour
					// part is left out, and 0 or 1 minutes use the singular key.
					if (timeSpan.TotalSeconds < 60.0)
					{
						NewGoalsTimer.text = "<1m";
					}
					else
					{
						if (timeSpan.Hours > 1)
						{
							NewGoalsTimer.text += timeSpan.Hours + " " + TranslationEngine.Instance.Trans["UI_Hours"] + " : ";
						}
						else if (timeSpan.Hours == 1)
						{
							NewGoalsTimer.text += timeSpan.Hours + " " + TranslationEngine.Instance.Trans["UI_Hour"] + " : ";
						}
						if (timeSpan.Minutes > 1)
						{
							NewGoalsTimer.text += timeSpan.Minutes + " " + TranslationEngine.Instance.Trans["UI_Minutes"];
						}
						else
						{
							NewGoalsTimer.text += timeSpan.Minutes + " " + TranslationEngine.Instance.Trans["UI_Minute"];
						}
					}
				}
			}
			// All rows go into the disabled pool first, so the list is rebuilt in Acivements
			// order. Null entries are dropped rather than pooled.
			for (int i = 0; i < ItemElementsPool.Count; i++)
			{
				if (ItemElementsPool[i] != null)
				{
					ItemElementsPool[i].gameObject.SetActive(false);
					DisableItemElementsPool.Add(ItemElementsPool[i]);
				}
			}
			ItemElementsPool.Clear();
			for (int j = 0; j < AchievementsMain.CurrentPrefs.Acivements.Count; j++)
			{
				// ArenaLeague and TowerHeight entries never get a row.
				if (AchievementsMain.CurrentPrefs.Acivements[j].Type == Classes.AchievementsPrefs.AcivementType.ArenaLeague || AchievementsMain.CurrentPrefs.Acivements[j].Type == Classes.AchievementsPrefs.AcivementType.TowerHeight)
				{
					continue;
				}
				AchievementsItem achievementsItem = null;
				if (DisableItemElementsPool.Count > 0)
				{
					achievementsItem = DisableItemElementsPool[0];
					DisableItemElementsPool.RemoveAt(0);
				}
				GameObject itemObject = null;
				if (achievementsItem == null)
				{
					itemObject = UnityEngine.Object.Instantiate(ItemPrefab.gameObject, ItemPrefab.transform.position, ItemPrefab.transform.rotation);
					itemObject.transform.parent = ContentObject;
					itemObject.transform.localScale = Vector3.one;
					achievementsItem = itemObject.GetComponent<AchievementsItem>();
				}
				else
				{
					itemObject = achievementsItem.gameObject;
				}
				// Independent ifs, one per type; each entry matches only its own type's loader.
				if (AchievementsMain.CurrentPrefs.Acivements[j].Type == Classes.AchievementsPrefs.AcivementType.CityAchive)
				{
					LoadCityAchive(achievementsItem, AchievementsMain.CurrentPrefs.Acivements[j]);
				}
				if (AchievementsMain.CurrentPrefs.Acivements[j].Type == Classes.AchievementsPrefs.AcivementType.Distance)
				{
					LoadDistanceAchive(achievementsItem, AchievementsMain.CurrentPrefs.Acivements[j]);
				}
				if (AchievementsMain.CurrentPrefs.Acivements[j].Type == Classes.AchievementsPrefs.AcivementType.DistanceAll)
				{
					LoadDistanceAllAchive(achievementsItem, AchievementsMain.CurrentPrefs.Acivements[j]);
				}
				if (AchievementsMain.CurrentPrefs.Acivements[j].Type == Classes.AchievementsPrefs.AcivementType.ArenaWins)
				{
					LoadArenaWinsAchive(achievementsItem, AchievementsMain.CurrentPrefs.Acivements[j]);
				}
				if (AchievementsMain.CurrentPrefs.Acivements[j].Type == Classes.AchievementsPrefs.AcivementType.Kills)
				{
					LoadKillsAchive(achievementsItem, AchievementsMain.CurrentPrefs.Acivements[j]);
				}
				if (AchievementsMain.CurrentPrefs.Acivements[j].Type == Classes.AchievementsPrefs.AcivementType.MonsterKill)
				{
					LoadMonsterKillsAchive(achievementsItem, AchievementsMain.CurrentPrefs.Acivements[j]);
				}
				achievementsItem.Achivement = AchievementsMain.CurrentPrefs.Acivements[j];
				ItemElementsPool.Add(achievementsItem);
				// Each Tmp row is moved to the top, so temporary goals appear above permanent
				// ones. A later Tmp row ends above an earlier one.
				if (AchievementsMain.CurrentPrefs.Acivements[j].Tmp)
				{
					itemObject.transform.SetAsFirstSibling();
				}
				itemObject.SetActive(true);
				// Permanent ArenaWins rows are hidden right after activation. LoadArenaWinsAchive
				// also returns early for them, so they are never filled.
				if (AchievementsMain.CurrentPrefs.Acivements[j].Type == Classes.AchievementsPrefs.AcivementType.ArenaWins && !AchievementsMain.CurrentPrefs.Acivements[j].Tmp)
				{
					itemObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// A one-step goal. Value 0 shows 0/1, and any other value counts as complete, 1/1. The
		/// label key is "Achive_City_" followed by the ID.
		/// </summary>
		public void LoadCityAchive(AchievementsItem Item, Classes.AchievementsPrefs.AchivementClass Achivement)
		{
			Item.Label.text = TranslationEngine.Instance.Trans["Achive_City_" + Achivement.ID];
			Sprite sprite = null;
			// If the sprite load returns null, RewardImage keeps whatever sprite it had, which on
			// a reused row is the previous entry's.
			if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Bricks)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/Bricks_1", typeof(Sprite)) as Sprite);
			}
			else if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Coins)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/CoinsBonusIcon", typeof(Sprite)) as Sprite);
			}
			else if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Emeralds)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/RedEmerald", typeof(Sprite)) as Sprite);
			}
			if (sprite != null)
			{
				Item.RewardImage.sprite = sprite;
			}
			if (Achivement.Value == 0)
			{
				Item.FillBar.fillAmount = 0f;
				Item.FillBarText.text = "0/1";
			}
			else
			{
				Item.FillBar.fillAmount = 1f;
				Item.FillBarText.text = "1/1";
				if (!Achivement.Received)
				{
					Item.FillBarText.text = TranslationEngine.Instance.Trans["UI_GetAchiveReward"];
					Item.FillBar.color = Color.red;
					Item.FillBar.fillAmount = 1f;
				}
				else
				{
					Item.FillBar.color = AchievementsMain.UI.FillNormalColor;
				}
			}
		}

		public void LoadDistanceAchive(AchievementsItem Item, Classes.AchievementsPrefs.AchivementClass Achivement)
		{
			Item.Label.text = TranslationEngine.Instance.Trans["Achive_Distance"];
			Sprite sprite = null;
			if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Bricks)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/Bricks_1", typeof(Sprite)) as Sprite);
			}
			else if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Coins)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/CoinsBonusIcon", typeof(Sprite)) as Sprite);
			}
			else if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Emeralds)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/RedEmerald", typeof(Sprite)) as Sprite);
			}
			if (sprite != null)
			{
				Item.RewardImage.sprite = sprite;
			}
			int stepStart = 0;
			int target = 0;
			// Permanent distance goals take the next threshold from DistanceAchives; stepStart is the
			// previous threshold so the bar shows progress within the current step.
			if (!Achivement.Tmp)
			{
				// Example with thresholds 1000 and 5000 and Value 3000: step 0 matches nothing and
				// sets stepStart to 1000; step 1 has 3000 < 5000, so target is 5000. A Value equal
				// to a threshold takes the next one, i + 1. Value 0 matches nothing, so target
				// stays 0 and stepStart ends at the last threshold.
				for (int i = 0; i < AchievementsMain.DistanceAchives.Count; i++)
				{
					if (Achivement.Value < AchievementsMain.DistanceAchives[i] && Achivement.Value > stepStart)
					{
						target = AchievementsMain.DistanceAchives[i];
						break;
					}
					if (Achivement.Value == AchievementsMain.DistanceAchives[i] && Achivement.Value > stepStart)
					{
						target = AchievementsMain.DistanceAchives[i + 1];
						break;
					}
					stepStart = AchievementsMain.DistanceAchives[i];
				}
			}
			else
			{
				target = Achivement.TmpG;
			}
			// Both parts use integer division by 100 before rounding. Value 25050 with target
			// 50000 shows 250/500.
			Item.FillBarText.text = Mathf.RoundToInt(Achivement.Value / 100) + "/" + Mathf.RoundToInt(target / 100);
			// All integer math: with stepStart 0, target 50000 and Value 25000 this is 25000/500 = 50,
			// giving 0.5; a step under 100 wide divides by zero.
			Item.FillBar.fillAmount = ((Achivement.Value - stepStart) / ((target - stepStart) / 100)) / 100f;
			if (!Achivement.Received)
			{
				Item.FillBarText.text = TranslationEngine.Instance.Trans["UI_GetAchiveReward"];
				Item.FillBar.color = Color.red;
				Item.FillBar.fillAmount = 1f;
			}
			else
			{
				Item.FillBar.color = AchievementsMain.UI.FillNormalColor;
			}
		}

		public void LoadDistanceAllAchive(AchievementsItem Item, Classes.AchievementsPrefs.AchivementClass Achivement)
		{
			// Only temporary goals are filled. A permanent entry returns at once and leaves the
			// row as the pool handed it over.
			if (!Achivement.Tmp)
			{
				return;
			}
			string text = TranslationEngine.Instance.Trans["Achive_AllDistance"];
			text = text.Replace("%dist%", Mathf.RoundToInt(Achivement.TmpG / 100).ToString());
			Item.Label.text = text;
			Sprite sprite = null;
			if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Bricks)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/Bricks_1", typeof(Sprite)) as Sprite);
			}
			else if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Coins)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/CoinsBonusIcon", typeof(Sprite)) as Sprite);
			}
			else if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Emeralds)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/RedEmerald", typeof(Sprite)) as Sprite);
			}
			if (sprite != null)
			{
				Item.RewardImage.sprite = sprite;
			}
			float stepStart = 0f;
			float target = Achivement.TmpG;
			Item.FillBarText.text = Mathf.RoundToInt(Achivement.Value / 100) + "/" + Mathf.RoundToInt(target / 100f);
			// Float math with stepStart 0: Value 3000 of TmpG 6000 gives 3000/60/100 = 0.5.
			Item.FillBar.fillAmount = (Achivement.Value - stepStart) / ((target - stepStart) / 100f) / 100f;
			if (!Achivement.Received)
			{
				Item.FillBarText.text = TranslationEngine.Instance.Trans["UI_GetAchiveReward"];
				Item.FillBar.color = Color.red;
				Item.FillBar.fillAmount = 1f;
			}
			else
			{
				Item.FillBar.color = AchievementsMain.UI.FillNormalColor;
			}
		}

		public void LoadArenaWinsAchive(AchievementsItem Item, Classes.AchievementsPrefs.AchivementClass Achivement)
		{
			if (!Achivement.Tmp)
			{
				return;
			}
			Item.Label.text = TranslationEngine.Instance.Trans["Achive_Timers_ArenaWins"];
			Sprite sprite = null;
			if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Bricks)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/Bricks_1", typeof(Sprite)) as Sprite);
			}
			else if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Coins)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/CoinsBonusIcon", typeof(Sprite)) as Sprite);
			}
			else if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Emeralds)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/RedEmerald", typeof(Sprite)) as Sprite);
			}
			if (sprite != null)
			{
				Item.RewardImage.sprite = sprite;
			}
			float stepStart = 0f;
			float target = Achivement.TmpG;
			// Shows raw win counts, e.g. 3/5. The bar then gives 3/0.05/100 = 0.6.
			Item.FillBarText.text = Achivement.Value + "/" + target;
			Item.FillBar.fillAmount = (Achivement.Value - stepStart) / ((target - stepStart) / 100f) / 100f;
			if (!Achivement.Received)
			{
				Item.FillBarText.text = TranslationEngine.Instance.Trans["UI_GetAchiveReward"];
				Item.FillBar.color = Color.red;
				Item.FillBar.fillAmount = 1f;
			}
			else
			{
				Item.FillBar.color = AchievementsMain.UI.FillNormalColor;
			}
		}

		public void LoadKillsAchive(AchievementsItem Item, Classes.AchievementsPrefs.AchivementClass Achivement)
		{
			Item.Label.text = TranslationEngine.Instance.Trans["Achive_Kills"];
			Sprite sprite = null;
			if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Bricks)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/Bricks_1", typeof(Sprite)) as Sprite);
			}
			else if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Coins)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/CoinsBonusIcon", typeof(Sprite)) as Sprite);
			}
			else if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Emeralds)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/RedEmerald", typeof(Sprite)) as Sprite);
			}
			if (sprite != null)
			{
				Item.RewardImage.sprite = sprite;
			}
			float stepStart = 0f;
			float target = 0f;
			if (!Achivement.Tmp)
			{
				// Permanent kill targets are powers of ten up to 10^14. Value 250: 10 and 100
				// become stepStart in turn, 1000 is the target, and the bar gives
				// (250-100)/(900/100)/100 ≈ 0.167. A Value at or above 10^14 ends with target
				// equal to stepStart.
				for (int i = 1; i < 15; i++)
				{
					target = Mathf.Pow(10f, i);
					if (Achivement.Value < target)
					{
						break;
					}
					stepStart = target;
				}
			}
			else
			{
				target = Achivement.TmpG;
			}
			Item.FillBarText.text = Achivement.Value + "/" + target;
			Item.FillBar.fillAmount = (Achivement.Value - stepStart) / ((target - stepStart) / 100f) / 100f;
			if (!Achivement.Received)
			{
				Item.FillBarText.text = TranslationEngine.Instance.Trans["UI_GetAchiveReward"];
				Item.FillBar.color = Color.red;
				Item.FillBar.fillAmount = 1f;
			}
			else
			{
				Item.FillBar.color = AchievementsMain.UI.FillNormalColor;
			}
		}

		public void LoadMonsterKillsAchive(AchievementsItem Item, Classes.AchievementsPrefs.AchivementClass Achivement)
		{
			// The label joins the general monster-kill text and the translated enemy name, looked
			// up through the entry's ID in EnemyDictionary.
			Item.Label.text = TranslationEngine.Instance.Trans["Achive_MonsterKills"] + " " + TranslationEngine.Instance.Trans[SettingsGlobal.Instance.EnemyDictionary[Achivement.ID].Parameters.Name];
			Sprite sprite = null;
			if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Bricks)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/Bricks_1", typeof(Sprite)) as Sprite);
			}
			else if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Coins)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/CoinsBonusIcon", typeof(Sprite)) as Sprite);
			}
			else if (Achivement.rType == Classes.AchievementsPrefs.RewardType.Emeralds)
			{
				sprite = (ResourcesLoader.Loader.Load("UI/RedEmerald", typeof(Sprite)) as Sprite);
			}
			if (sprite != null)
			{
				Item.RewardImage.sprite = sprite;
			}
			float stepStart = 0f;
			float target = 0f;
			if (!Achivement.Tmp)
			{
				// Targets are powers of the enemy's AchivementModify. This loop has no upper bound
				// and stops only when a power exceeds Value. With modifier 5 and Value 30,
				// stepStart becomes 25 and target 125, so the bar is (30-25)/(100/100)/100 = 0.05.
				for (int i = 1; ; i++)
				{
					target = Mathf.Pow(SettingsGlobal.Instance.EnemyDictionary[Achivement.ID].AchivementModify, i);
					if (Achivement.Value < target)
					{
						break;
					}
					stepStart = target;
				}
			}
			else
			{
				target = Achivement.TmpG;
			}
			Item.FillBarText.text = Achivement.Value + "/" + target;
			Item.FillBar.fillAmount = (Achivement.Value - stepStart) / ((target - stepStart) / 100f) / 100f;
			// The claim state overrides the progress display: the text becomes the reward prompt
			// and the bar turns red and full whatever Value is.
			if (!Achivement.Received)
			{
				Item.FillBarText.text = TranslationEngine.Instance.Trans["UI_GetAchiveReward"];
				Item.FillBar.color = Color.red;
				Item.FillBar.fillAmount = 1f;
			}
			else
			{
				Item.FillBar.color = AchievementsMain.UI.FillNormalColor;
			}
		}
	}
}
