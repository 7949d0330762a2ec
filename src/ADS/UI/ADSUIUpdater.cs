/*
 * Drives the rewarded-ad menu. On start it registers itself with ADSMain. When opened it fills the
 * menu text from the saved ad data and the global settings, and each frame it animates the panel
 * in or out from a single Show flag. The four Show handlers switch the panel into its loading
 * state and then hand a reward type to ADSMain.ShowAd; StopLoadingVideo switches it back. Quota
 * and cycle values are read from ADSMain.ADSData, which other ad code also uses.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using AppSettings;
using InventorySystem;
using ADS;
using Arena;
using Arena.UI;

namespace ADS.UI
{
    public class ADSUIUpdater : MonoBehaviour
    {    
        public Transform Trans;
        public CanvasGroup Canvas;
        public Text Counter;
        public Text Description;
        public GameObject Loading;
        public Button MoneyAdsButton;
        public Text MoneyAdsText;
        public Button SpeedAdsButton;
        public Text SpeedAdsText;

        /// <summary>
        /// Set by OpenADSMenu and CloseADSMenu; Update reads it every frame to decide whether to
        /// grow or shrink the panel.
        /// </summary>
        bool Show;
        public float DisableButtonTimer = 0;

        /// <summary>
        /// Stores this panel in ADSMain.UI, then has ADSMain load the ad data that OpenADSMenu and
        /// the Show handlers read.
        /// </summary>
        private void Start()
        {
            ADSMain.UI = this;
            ADSMain.LoadADSData();
        }

        private void Update()
        {
            // Opening makes the canvas visible and clickable at once, then grows the scale toward
            // one at 10 units per second, so a panel at zero scale reaches full size in about 0.1
            // seconds.
            if (Show)
            {
                if (Canvas.alpha == 0)
                    Canvas.alpha = 1;
                if (!Canvas.interactable)
                    Canvas.interactable = true;
                if (!Canvas.blocksRaycasts)
                    Canvas.blocksRaycasts = true;
                if (Trans.localScale != Vector3.one)
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.one, Time.deltaTime * 10);
            }

            // Closing works in the reverse order. The panel shrinks first, and the canvas is
            // hidden and made non-clickable only once the scale has reached exactly zero, so the
            // shrink stays visible.
            if (!Show)
            {
                if (Trans.localScale != Vector3.zero)
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.zero, Time.deltaTime * 10);
                else
                {
                    if (Canvas.alpha == 1)
                        Canvas.alpha = 0;
                    if (Canvas.interactable)
                        Canvas.interactable = false;
                    if (Canvas.blocksRaycasts)
                        Canvas.blocksRaycasts = false;
                }
            }
        }

        public void OpenADSMenu()
        {
            // An exhausted quota starts a one-hour wait counted from StartCycle, which must be
            // text in DefaultDateTimeStringFormat or ParseExact throws.
            if (ADSMain.ADSData.ShowsQuota <= 0)
            {
                DateTime cycleStart = DateTime.ParseExact(ADSMain.ADSData.StartCycle, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                DateTime cycleEnd = cycleStart.AddHours(1);
                TimeSpan sinceCycleEnd = DateTime.UtcNow.Subtract(cycleEnd);
                // A negative comparison means the cycle end is in the past, so the quota can be
                // refilled.
                if (DateTime.Compare(cycleEnd, DateTime.UtcNow) < 0)
                {
                    // Refilling only raises the quota to AdsRewardedLimit; a larger stored value
                    // is kept.
                    if (ADSMain.ADSData.ShowsQuota < SettingsGlobal.Instance.AdsRewardedLimit)
                        ADSMain.ADSData.ShowsQuota = SettingsGlobal.Instance.AdsRewardedLimit;
                    // Chooses between the two description texts with the same test as the
                    // open-quota branch. With the default limit of 24, the quota part holds once
                    // at least three shows are used, for example a quota of 21 or less.
                    if (SettingsGlobal.Instance.dAdReward == 0 && ADSMain.ADSData.dBonusPerDay < SettingsGlobal.Instance.dAdCountPD && ADSMain.ADSData.dBonusPerHour < SettingsGlobal.Instance.dAdCountPH && ADSMain.ADSData.ShowsQuota <= SettingsGlobal.Instance.AdsRewardedLimit - 3)
                    {
                        Description.text = TranslationEngine.Instance.Trans["UI_ADS_Text1_0"];
                    }
                    else
                    {
                        Description.text = TranslationEngine.Instance.Trans["UI_ADS_Text1_1"];
                    }
                }
                else
                {
                    var waitText = TranslationEngine.Instance.Trans["UI_ADS_Text2"];
                    // The minutes are negated because sinceCycleEnd counts up toward the cycle end.
                    // A span of -0:20 shows as "0:20".
                    waitText = waitText.Replace("{Time}", sinceCycleEnd.Hours + ":" + -sinceCycleEnd.Minutes);
                    Description.text = waitText;
                }
            }
            else
            {
                if (SettingsGlobal.Instance.dAdReward == 0 && ADSMain.ADSData.dBonusPerDay < SettingsGlobal.Instance.dAdCountPD && ADSMain.ADSData.dBonusPerHour < SettingsGlobal.Instance.dAdCountPH && ADSMain.ADSData.ShowsQuota <= SettingsGlobal.Instance.AdsRewardedLimit - 3)
                {
                    Description.text = TranslationEngine.Instance.Trans["UI_ADS_Text1_0"];
                }
                else
                {
                    Description.text = TranslationEngine.Instance.Trans["UI_ADS_Text1_1"];
                }
            }

            // The counter and both bonus labels are refreshed on every open, whichever branch set
            // the description; with the default AdBonus of 5, both labels read "+5%".
            Counter.text = ADSMain.ADSData.ShowsQuota.ToString();
            MoneyAdsText.text = "+" + SettingsGlobal.Instance.AdBonus + "%";
            SpeedAdsText.text = "+" + SettingsGlobal.Instance.AdBonus + "%";
            Show = true;
        }

        public void CloseADSMenu()
        {

            Show = false;
        }


        /// <summary>
        /// Each Show handler does nothing when the quota is used up. Otherwise it puts the panel in
        /// its loading state and asks ADSMain to play an ad of its reward type, with no callback.
        /// </summary>
        public void ShowAdsMoney()
        {
            if (ADSMain.ADSData.ShowsQuota <= 0)
                return;

            StartLoadingVideo();
            ADSMain.ShowAd(ADSMain.RewardedTypesClass.Money, null);
        }

        public void ShowAdsCoins()
        {
            if (ADSMain.ADSData.ShowsQuota <= 0)
                return;

            StartLoadingVideo();
            ADSMain.ShowAd(ADSMain.RewardedTypesClass.Coins, null);
        }

        public void ShowAdsSpeed()
        {
            if (ADSMain.ADSData.ShowsQuota <= 0)
                return;

            StartLoadingVideo();
            ADSMain.ShowAd(ADSMain.RewardedTypesClass.Speed, null);
        }

        public void ShowAdsRedEmeralds()
        {
            if (ADSMain.ADSData.ShowsQuota <= 0)
                return;

            StartLoadingVideo();
            ADSMain.ShowAd(ADSMain.RewardedTypesClass.RedEmeralds, null);
        }

        /// <summary>
        /// Refreshes only the counter text from the shared quota and leaves the description
        /// untouched.
        /// </summary>
        public void UpdateShowsCounter()
        {

            Counter.text = ADSMain.ADSData.ShowsQuota.ToString();
        }

        /// <summary>
        /// Only the money and speed buttons are disabled, and the description is hidden while the
        /// loading indicator shows.
        /// </summary>
        public void StartLoadingVideo()
        {
            MoneyAdsButton.interactable = false;
            SpeedAdsButton.interactable = false;
            Loading.SetActive(true);
            Description.gameObject.SetActive(false);
        }

        /// <summary>
        /// Re-enables the buttons and restores the description; with error set, the description
        /// keeps the error text until OpenADSMenu sets it again.
        /// </summary>
        public void StopLoadingVideo(bool error = false)
        {
            MoneyAdsButton.interactable = true;
            SpeedAdsButton.interactable = true;
            Loading.SetActive(false);
            Description.gameObject.SetActive(true);
            if (error)
                Description.text = TranslationEngine.Instance.Trans["UI_ADS_Text3"];
        }
    }
}
