/*
 * Guild upgrade panel. ImproveDataRequest asks GuildsSystemMain for progress data, which returns
 * to LoadData through GuildImproveSection, set in Awake. Players donate coins through CoinsInput,
 * which CheckEnterCoins bounds and SendNewCoins sends. Update keeps both controls locked for 15
 * seconds after the last donation time in SystemInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using GuildsSystem;
using GuildsSystem.Classes;

namespace GuildsSystem.UI{
	public class GuildImprove : MonoBehaviour{
		public GameObject LoadingObj;
		public GameObject CantFindLabel;
		public GameObject Elements;
		public GameObject Block;
		public Text Indicator;
		public Image Filler;

		public InputField CoinsInput;
		public Button SendButton;
		/// <summary>
		/// Starts at 3, so the first cooldown check comes 3 seconds after the panel begins
		/// updating.
		/// </summary>
		private float Timer = 3.0f;

		void Awake()
		{
			GuildsSystemMain.GuildImproveSection = this;
		}

		void Update()
		{
			Timer -= Time.deltaTime;
			if(Timer <= 0f)
			{
				// Without SystemInfo the controls stay usable. "0" means no earlier donation and
				// counts as 15 s ago, which unlocks.
				if(GuildsSystemMain.SystemInfo != null)
				{
					DateTime now = DateTime.UtcNow;
					DateTime lastSend = now.AddSeconds(-15);
					if(GuildsSystemMain.SystemInfo.LastCoinsGuildSend != "0")
					{
						lastSend = DateTime.ParseExact(GuildsSystemMain.SystemInfo.LastCoinsGuildSend, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
					}
					TimeSpan elapsed = now.Subtract(lastSend);
					if(elapsed.TotalSeconds < 15d)
					{
						CoinsInput.interactable = false;
						SendButton.interactable = false;
					}else{
						CoinsInput.interactable = true;
						SendButton.interactable = true;
					}
				}else{
					CoinsInput.interactable = true;
					SendButton.interactable = true;
				}
				Timer = 3.0f;
			}
		}

		public void ImproveDataRequest()
		{
			// Skips the request while Block is hidden in the hierarchy.
			if(!Block.activeInHierarchy) return;
			LoadingObj.SetActive(true);
			CantFindLabel.SetActive(false);
			GuildsSystemMain.ImproveDataRequest();
		}

		public void LoadData(GuildImproveDataResponse data)
		{
			LoadingObj.SetActive(false);
			if(data == null)
			{
				CantFindLabel.SetActive(true);
				Elements.SetActive(false);
				return;
			}
			CantFindLabel.SetActive(false);
			Elements.SetActive(true);
			// Both amounts are divided by 100 with integer division before formatting:
			// CurrentCoins 250000 and NextCoins 1000000 give 2500 and 10000, and a fill of 0.25.
			Indicator.text = HelpersScript.NumToText.NumberToTextConversion((data.CurrentCoins/100),100000) + "/" + HelpersScript.NumToText.NumberToTextConversion((data.NextCoins/100),100000);
			// With NextCoins at 0 the fill keeps its last value, avoiding a division by zero.
			if(data.NextCoins != 0)
			{
				Filler.fillAmount = (float)data.CurrentCoins/(float)data.NextCoins;
			}
		}

		public void CheckEnterCoins()
		{
			// The field is in hundreds of coins; text that is no number counts as 0.
			int count;
			int.TryParse(CoinsInput.text, out count);
			// One donation is capped at 10000, and at the coins the player has.
			if(count > 10000)
			{
				CoinsInput.text = "10000";
				count = 10000;
			}
			// The remainder is dropped, so 12345 coins allow at most 123.
			int have = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins / 100;
			if(have < count)
			{
				CoinsInput.text = have.ToString();
			}
		}

		public void SendNewCoins()
		{
			int Value;
			int.TryParse(CoinsInput.text, out Value);
			// Zero or negative amounts, and text that is no number, are ignored. The controls are
			// locked right away, before the next poll, so one click cannot send twice.
			if(Value <= 0)
			{
				return;
			}
			CoinsInput.interactable = false;
			SendButton.interactable = false;
			GuildsSystemMain.SendCoinsForGuild(Value);
			CoinsInput.text = "0";
		}
	}
}
