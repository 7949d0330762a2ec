/*
 * Shows the hourly ad bonuses on screen and refreshes the hourly cycle when the app regains focus.
 * Update reads ADSMain.ADSData every frame and does nothing until LoadADSData has filled it.
 */
using ADS.Classes;
using AppSettings;
using Characters;
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace ADS.UI {
  public class ADSUIBonuses : MonoBehaviour {
    public GameObject CoinsObject;
    public Text CoinsText;
    public GameObject SpeedObject;
    public Text SpeedText;
    public GameObject AchivObject;
    public Text AchiveText;
    public Text RedEmeraldsText;

    int NoReceivedRewardOld;

    void Start() {
    }

    void Update() {
      if (ADSMain.ADSData != null) {
        // A badge appears only while its counter is positive; with 2 Money rewards and AdBonus 10
        // the text reads +20%. SetActive is called only when the state changes.
        if (ADSMain.ADSData.MoneyRewards > 0) {
          if (!CoinsObject.activeSelf)
            CoinsObject.SetActive(true);
          CoinsText.text = "+" + ADSMain.ADSData.MoneyRewards * SettingsGlobal.Instance.AdBonus + "%";
        } else {
          if (CoinsObject.activeSelf)
            CoinsObject.SetActive(false);
        }
        if (ADSMain.ADSData.SpeedRewards > 0) {
          if (!SpeedObject.activeSelf)
            SpeedObject.SetActive(true);
          SpeedText.text = "+" + ADSMain.ADSData.SpeedRewards * SettingsGlobal.Instance.AdBonus + "%";
        } else {
          if (SpeedObject.activeSelf)
            SpeedObject.SetActive(false);
        }
        if(RedEmeraldsText != null)
          RedEmeraldsText.text = CharactersStorage.Instance.PlayerCharParams.CharParametes.Mana.ToString();
      }
    }

    /// <summary>
    /// Applies the same one-hour reset as LoadADSData, so bonuses earned before a long pause
    /// disappear on return.
    /// </summary>
    void OnApplicationFocus(bool hasFocus) {
      if (hasFocus) {
        if (ADSMain.ADSData == null)
          return;
        DateTime CycleStart = DateTime.ParseExact(ADSMain.ADSData.StartCycle, SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
        DateTime CycleEnd = CycleStart.AddHours(1);
        if (DateTime.Compare(CycleEnd, DateTime.UtcNow) < 0) {
          ADSMain.ADSData.ShowsQuota = SettingsGlobal.Instance.AdsRewardedLimit;
          ADSMain.ADSData.MoneyRewards = 0;
          ADSMain.ADSData.SpeedRewards = 0;
        }
      }
    }
  }
}
