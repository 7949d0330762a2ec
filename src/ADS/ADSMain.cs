/*
 * Runs the game's ads across Unity Ads and AdMob and keeps the reward bookkeeping for them.
 * ADSInit.Init must run first, since LoadADSData subscribes to the rewarded-video instance it
 * stores. LoadADSData then restores the saved ADSPrefsClass state, which the show and reward paths
 * read and write through the static ADSData and persist with SaveADSData. Rewarded shows start
 * with ShowAd, pass through the AdMob load and show callbacks, and end in RewardedForVideo, which
 * spends the hourly quota and grants the bonus; ShowNoRewardAd alternates between a Unity Ads
 * video and an AdMob interstitial.
 */
using ADS.Classes;
using ADS.UI;
using AppSettings;
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;

namespace ADS {
  public class ADSInit {

    /// <summary>
    /// Only Android and iOS initialize Unity Ads here, each with its own store ID; AdMob is
    /// initialized on every platform.
    /// </summary>
    public static void Init() {
      if (Application.platform == RuntimePlatform.Android)
        Advertisement.Initialize(SettingsGlobal.Instance.AdsAndSales.GPlayID);
      else if (Application.platform == RuntimePlatform.IPhonePlayer)
        Advertisement.Initialize(SettingsGlobal.Instance.AdsAndSales.AppStoreID);
      MobileAds.Initialize(SettingsGlobal.Instance.AdsAndSales.AdMob);
      // Stores the shared rewarded-video instance; LoadAdMobListeners subscribes to it, so this
      // has to run before LoadADSData.
      ADSMain.rewardBasedVideo = RewardBasedVideoAd.Instance;
    }
  }
  public class ADSMain {
    public static ADSUIUpdater UI;
    /// <summary>
    /// Persisted ad state shared by the show and reward paths; null until LoadADSData runs.
    /// </summary>
    public static ADSPrefsClass ADSData;

    /// <summary>
    /// Reward of the show in progress; set by ShowAd or ShowNoRewardAd and read by RewardedForVideo
    /// when a show completes, so a later request overwrites a pending one.
    /// </summary>
    static RewardedTypesClass CurrentRewardType;

    public enum RewardedTypesClass { Money, Speed, noRewarded, CallDelegate, MoneyX2, SpeedX2, RedEmeralds, Coins};

    public static RewardBasedVideoAd rewardBasedVideo;
    public static InterstitialAd interstitial;

    /// <summary>
    /// Guards the rewarded-video subscriptions: that instance lives across calls, so subscribing
    /// again would run each handler once more per show.
    /// </summary>
    static bool ListenersLoaded;

    public delegate void Delegate();
    /// <summary>
    /// Callback for CallDelegate rewards; ShowAd keeps the previous one when passed null.
    /// </summary>
    public static Delegate AdMobDelegate;

    public static bool FirstLaunch = true;
    /// <summary>
    /// Starts at 1, so the Unity Ads no-reward branch stays closed until a Unity Ads show reports
    /// Finished, or Skipped for a no-reward show. Each no-reward Unity show adds 1 before it plays,
    /// so one that fails closes the branch again.
    /// </summary>
    static int uAdsErrors = 1;

    /// <summary>
    /// Restores ADSData from preferences, refreshing the hourly quota if its cycle has ended, then
    /// wires the AdMob listeners. Without a saved key an existing ADSData is kept and only a
    /// missing one is created.
    /// </summary>
    public static void LoadADSData() {
      if (PlayerPrefsLoader.HasKey("ADSData")) {
        ADSData = JsonUtility.FromJson<ADSPrefsClass>(PlayerPrefsLoader.GetString("ADSData"));
        DateTime CycleStart = DateTime.ParseExact(ADSData.StartCycle, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
        DateTime CycleEnd = CycleStart.AddHours(1);
        // Example: StartCycle at 10:00 gives CycleEnd 11:00; at 11:01 the quota and the Money and
        // Speed bonuses are reset, while StartCycle itself stays until RewardedForVideo opens a
        // new cycle.
        if (DateTime.Compare(CycleEnd, DateTime.UtcNow) < 0) {
          ADSData.ShowsQuota = SettingsGlobal.Instance.AdsRewardedLimit;
          ADSData.MoneyRewards = 0;
          ADSData.SpeedRewards = 0;
        }
      } else if (ADSData == null) {
        ADSData = new ADSPrefsClass();
        ADSData.ShowsQuota = SettingsGlobal.Instance.AdsRewardedLimit;
      }
      LoadAdMobListeners();
    }

    public static void SaveADSData() {
      PlayerPrefsLoader.SetString("ADSData", JsonUtility.ToJson(ADSData));
    }

    static void LoadAdMobListeners() {
      // An interstitial serves one ad: HandleInterstitialClosed drops a shown one, and a new one is
      // created here for the next LoadAd call.
      if (interstitial == null) {
        interstitial = new InterstitialAd(SettingsGlobal.Instance.AdsAndSales.AdMobInter);
        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        interstitial.OnAdLeavingApplication += HandleInterstitialClick;
        interstitial.OnAdClosed += HandleInterstitialClosed;
        interstitial.OnAdFailedToLoad += HandleInterstitialFailed;
      }
      if (ListenersLoaded)
        return;
      rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
      rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
      rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
      rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailed;
      rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeaving;
      ListenersLoaded = true;
    }

    public static void ShowNoRewardAd() {
      // A stored Disable_Ads of 1 or more turns no-reward ads off; FirstLaunch is left unchanged
      // in that case.
      if(PlayerPrefsLoader.HasKey("Disable_Ads") && PlayerPrefsLoader.GetInt("Disable_Ads") >= 1)
        return;
      // The first call of a run shows nothing and only clears FirstLaunch below.
      if (!FirstLaunch) {
        // Only every AdsChance-th call reaches an ad: with AdsChance 3, counters 0, 3 and 6 pass.
        // The counter grows here on the other calls, on a Unity Ads show and in
        // HandleInterstitialLoaded, so a failed AdMob load leaves it on a multiple and the next
        // call retries.
        if (ADSData.NoRewardCounter % SettingsGlobal.Instance.AdsChance == 0) {
          CurrentRewardType = RewardedTypesClass.noRewarded;
          // "0" marks a Unity Ads window not yet started; a stored start more than 24 hours away
          // in either direction, as after a clock change, opens a new window and clears the view
          // count.
          if (ADSData.uAdsStartDay == "0") {
            ADSData.uAdsStartDay = DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
            ADSData.uAdsView = 0;
            SaveADSData();
          } else {
            DateTime DayStart = DateTime.ParseExact(ADSData.uAdsStartDay, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            TimeSpan Elapsed = DateTime.UtcNow.Subtract(DayStart);
            if (Elapsed.TotalHours > 24 || Elapsed.TotalHours < -24) {
              ADSData.uAdsStartDay = DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
              ADSData.uAdsView = 0;
              SaveADSData();
            }
          }
          // Random.Range with integers excludes the upper bound, so it yields 1 or 2 and Unity Ads
          // gets about half the eligible calls, at most 25 per window. The counters are raised and
          // saved before Show, since the result arrives later in HandleShowResult.
          if (UnityEngine.Random.Range(1, 3) == 1 && Advertisement.isInitialized && ADSData.uAdsView < 25 && uAdsErrors == 0) {
            ADSData.uAdsView++;
            ADSData.NoRewardCounter++;
            uAdsErrors++;
            SaveADSData();
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show("norewardedVideo", options);
          } else {
            // AdMob path: the interstitial may have been destroyed after its last show, so it is
            // rebuilt before LoadAd; HandleInterstitialLoaded then shows it.
            LoadAdMobListeners();
            AdRequest request = new AdRequest.Builder().Build();
            interstitial.LoadAd(request);
          }
        } else {
          ADSData.NoRewardCounter++;
          SaveADSData();
        }
      }
      FirstLaunch = false;
    }

    /// <summary>
    /// Starts a rewarded AdMob show for Type; the reward is granted later from
    /// HandleRewardBasedVideoRewarded once the video has loaded, played and been earned.
    /// </summary>
    public static void ShowAd(RewardedTypesClass Type, Delegate del = null) {
      CurrentRewardType = Type;
      if (del != null)
        AdMobDelegate = del;
      LoadAdMobRewardVideo();
    }

    public static void LoadAdMobRewardVideo() {
      AdRequest request = new AdRequest.Builder()
        .Build();
      rewardBasedVideo.LoadAd(request, SettingsGlobal.Instance.AdsAndSales.AdMobRewVid);
    }

    /// <summary>
    /// Unity Ads rewarded path; it does not set CurrentRewardType, so the reward is the one last
    /// set by ShowAd or ShowNoRewardAd.
    /// </summary>
    public static void LoadUADSRewardedVideo() {
      ShowOptions options = new ShowOptions();
      options.resultCallback = HandleShowResult;
      Advertisement.Show("rewardedVideo", options);
    }
    
    /// <summary>
    /// Finished grants the reward and reopens the Unity Ads no-reward branch; Skipped grants
    /// nothing and reopens it only for no-reward shows; Failed leaves uAdsErrors raised and passes
    /// true to StopLoadingVideo, as the AdMob load failure does.
    /// </summary>
    private static void HandleShowResult(ShowResult result) {
      Debug.Log("ADS Result " + result.ToString());
      if (result == ShowResult.Finished) {
        uAdsErrors = 0;
        RewardedForVideo();
        if (UI != null)
          UI.StopLoadingVideo();
      } else if (result == ShowResult.Skipped) {
        if (CurrentRewardType == RewardedTypesClass.noRewarded)
          uAdsErrors = 0;
        if (UI != null)
          UI.StopLoadingVideo();
      } else if (result == ShowResult.Failed) {
        if (UI != null)
          UI.StopLoadingVideo(true);
      }
    }

    static void HandleRewardBasedVideoRewarded(object sender, Reward args) {
      RewardedForVideo();
      UI.StopLoadingVideo();
    }

    static void HandleRewardBasedVideoClosed(object sender, EventArgs args) {
      var Events = new System.Collections.Generic.Dictionary<string, System.Object>
            {
                {"Reward", "Closed" }
            };
      AppMetricaStratum.am_Stratum.Event("ADS", Events);
      UI.StopLoadingVideo();
    }

    static void HandleRewardBasedVideoFailed(object sender, EventArgs args) {
      var Events = new System.Collections.Generic.Dictionary<string, System.Object>
            {
                {"Reward", "LoadingFailed" }
            };
      AppMetricaStratum.am_Stratum.Event("ADS", Events);
      UI.StopLoadingVideo(true);
    }

    static void HandleInterstitialFailed(object sender, EventArgs args) {
      var Events = new System.Collections.Generic.Dictionary<string, System.Object>
            {
                {"NoReward", "LoadingFailed" }
            };
      AppMetricaStratum.am_Stratum.Event("ADS", Events);
    }

    /// <summary>
    /// Grants the reward for CurrentRewardType. Pass quota false to neither check nor spend
    /// ShowsQuota.
    /// </summary>
    static void RewardedForVideo(bool quota = true) {
      // noRewarded shows only feed NoRewardCounter, and CallDelegate runs the stored callback
      // without touching the quota or the cycle.
      if (CurrentRewardType == RewardedTypesClass.noRewarded)
        return;
      if (CurrentRewardType == RewardedTypesClass.CallDelegate) {
        AdMobDelegate();
        return;
      }
      DateTime CycleStart = DateTime.MinValue;
      // The year-one default marks a cycle never started: the first reward opens it now and spends
      // from the stored quota, which starts at AdsRewardedLimit.
      if (ADSData.StartCycle != "0001-01-01 00:00:00") {
        CycleStart = DateTime.ParseExact(ADSData.StartCycle, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
        TimeSpan Elapsed = DateTime.UtcNow.Subtract(CycleStart);
        // After 60 minutes a new cycle starts: the quota is full again and the Money and Speed
        // bonuses are cleared, as in LoadADSData; the daily counts keep their own windows.
        if (Elapsed.TotalMinutes > 60) {
          ADSData.MoneyRewards = 0;
          ADSData.SpeedRewards = 0;
          ADSData.StartCycle = DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
          ADSData.ShowsQuota = SettingsGlobal.Instance.AdsRewardedLimit;
        }
      } else
        ADSData.StartCycle = DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
      // With the quota used up in the current cycle, the ad still plays but grants nothing and
      // sends no event.
      if (quota && ADSData.ShowsQuota <= 0)
        return;
      if (quota)
        ADSData.ShowsQuota--;
      // Runs with quota false as well, so a click bonus granted while ShowsQuota is 0 also calls
      // SetNewBonusViewsNotifi.
      if (ADSData.ShowsQuota <= 0)
        NotificationSystem.NotificationSystemMain.SetNewBonusViewsNotifi();

      UI.UpdateShowsCounter();
      // Money and Speed only count rewards, which ADSUIBonuses shows as count times AdBonus
      // percent; Coins and RedEmeralds pay directly into the player's parameters.
      if (CurrentRewardType == RewardedTypesClass.Money)
        ADSData.MoneyRewards++;
      if (CurrentRewardType == RewardedTypesClass.Speed)
        ADSData.SpeedRewards++;
      if (CurrentRewardType == RewardedTypesClass.Coins)
        Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins += 5000;
      if (CurrentRewardType == RewardedTypesClass.RedEmeralds)
        Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Mana += 2;
      SaveADSData();
      UI.OpenADSMenu();
      var Events = new System.Collections.Generic.Dictionary<string, System.Object>
            {
                {"Reward", "Rewarded" }
            };
      AppMetricaStratum.am_Stratum.Event("ADS", Events);
    }
    static void HandleRewardBasedVideoLoaded(System.Object sender = null, EventArgs args = null) {
      var Events = new System.Collections.Generic.Dictionary<string, System.Object>
            {
                {"Reward", "Start" }
            };
      AppMetricaStratum.am_Stratum.Event("ADS", Events);
      // Shows as soon as the load completes, so ShowAd acts as load-and-show.
      rewardBasedVideo.Show();
    }

    static void HandleInterstitialLoaded(System.Object sender = null, EventArgs args = null) {
      var Events = new System.Collections.Generic.Dictionary<string, System.Object>
            {
                {"NoReward", "Start" }
            };
      AppMetricaStratum.am_Stratum.Event("ADS", Events);
      ADSData.NoRewardCounter++;
      SaveADSData();
      interstitial.Show();
    }

    static void HandleInterstitialClosed(System.Object sender = null, EventArgs args = null) {
      var Events = new System.Collections.Generic.Dictionary<string, System.Object>
            {
                {"NoReward", "Closed" }
            };
      AppMetricaStratum.am_Stratum.Event("ADS", Events);
      interstitial.Destroy();
      interstitial = null;
    }

    static void HandleInterstitialClick(System.Object sender, EventArgs args) {
      var Events = new System.Collections.Generic.Dictionary<string, System.Object>
            {
                {"NoReward", "Click" }
            };
      AppMetricaStratum.am_Stratum.Event("ADS", Events);
    }


    /// <summary>
    /// Runs when a rewarded AdMob ad is clicked. Unless dAdReward is 1, clicks are counted in a
    /// 24-hour and a 60-minute window, each reset like the Unity Ads window, and a click while both
    /// counts stay under dAdCountPD and dAdCountPH grants the current reward again without spending
    /// quota.
    /// </summary>
    static void HandleRewardBasedVideoLeaving(object sender, EventArgs args) {
      var Events = new System.Collections.Generic.Dictionary<string, System.Object>
            {
                {"Reward", "Click" }
            };
      AppMetricaStratum.am_Stratum.Event("ADS", Events);
      if (SettingsGlobal.Instance.dAdReward != 1) {
        if (ADSData.dBonusDayCycle == "0") {
          ADSData.dBonusDayCycle = DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
          ADSData.dBonusPerDay = 0;
          SaveADSData();
        } else {
          DateTime DayStart = DateTime.ParseExact(ADSData.dBonusDayCycle, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
          TimeSpan Elapsed = DateTime.UtcNow.Subtract(DayStart);
          if (Elapsed.TotalHours > 24 || Elapsed.TotalHours < -24) {
            ADSData.dBonusDayCycle = DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
            ADSData.dBonusPerDay = 0;
            SaveADSData();
          }
        }
        if (ADSData.dBonusHourCycle == "0") {
          ADSData.dBonusHourCycle = DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
          ADSData.dBonusPerHour = 0;
          SaveADSData();
        } else {
          DateTime HourStart = DateTime.ParseExact(ADSData.dBonusHourCycle, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
          TimeSpan Elapsed = DateTime.UtcNow.Subtract(HourStart);
          if (Elapsed.TotalMinutes > 60 || Elapsed.TotalMinutes < -60) {
            ADSData.dBonusHourCycle = DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
            ADSData.dBonusPerHour = 0;
            SaveADSData();
          }
        }

        ADSData.dBonusPerDay++;
        ADSData.dBonusPerHour++;
        
        // Example with dAdCountPD 3 and a lower hourly count: clicks 1 and 2 grant a bonus, clicks
        // 3 and 4 grant nothing, and click 5 (5 - 3 = 2) empties ShowsQuota until the next hourly
        // cycle refills it.
        if (ADSData.dBonusPerDay - SettingsGlobal.Instance.dAdCountPD >= 2)
          ADSData.ShowsQuota = 0;
        else if (ADSData.dBonusPerHour - SettingsGlobal.Instance.dAdCountPH >= 2)
          ADSData.ShowsQuota = 0;

        if (ADSData.dBonusPerDay < SettingsGlobal.Instance.dAdCountPD && ADSData.dBonusPerHour < SettingsGlobal.Instance.dAdCountPH)
          RewardedForVideo(false);
      }
    }
  }
}
