/*
 * Holds the ad state that ADSMain saves as JSON: the hourly rewarded quota and bonuses, Unity Ads
 * views and ad clicks with their windows, and the interstitial counter; "0" and the year-one date
 * mean a window not yet started.
 */
using AppSettings;
using UnityEngine;

namespace ADS.Classes {
  public class ADSPrefsClass {
    public string StartCycle = "0001-01-01 00:00:00";
    public int ShowsQuota = SettingsGlobal.Instance.AdsRewardedLimit;
    public string StartTicketCycle = "0001-01-01 00:00:00";
    public int TicketsShowQuota = SettingsGlobal.Instance.AdsArenaTicketsLimit;
    public int MoneyRewards;
    public int SpeedRewards;
    public int uAdsView;
    public string uAdsStartDay = "0";
    public int dBonusPerDay = 0;
    public int dBonusPerHour = 0;
    public string dBonusDayCycle = "0";
    public string dBonusHourCycle = "0";

    public int NoRewardCounter;
  }
}
