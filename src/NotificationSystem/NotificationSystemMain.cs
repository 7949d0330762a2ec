/*
 * Schedules local Android notifications whenever SetNotifications is called. It always cancels
 * every pending notification first, so repeated calls replace the schedule rather than adding to
 * it. It then stops if the player has turned notifications off. Otherwise it adds three reminders
 * tied to the active scene, plus one for the next bonus video cycle. Each reminder's first delay
 * comes from a timestamp saved in player prefs, and every notification uses the player's sound and
 * vibration settings.
 */
using Assets.SimpleAndroidNotifications;
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NotificationSystem {
    public class NotificationSystemMain {

        public static void SetNotifications() {
            Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
            // Since CancelAll has already run, turning notifications off leaves nothing pending.
            if (LocalOptions.LocalOptionsMain.LocalSettings.NotificationsToggle == false) {
                return;
            }
            // Only build index 2 gets the in-city set and only build index 3 gets the road set; in
            // every other scene only the bonus video notification is scheduled.
            if (SceneManager.GetActiveScene().buildIndex == 2) {
                SetInCityNotifications();
            }
            if (SceneManager.GetActiveScene().buildIndex == 3) {
                SetRoadNotifications();
            }
            SetNewBonusViewsNotifi();
        }

        /// <summary>
        /// Schedules three reminders with delays in minutes: the first defaults to 360 (6 h) and
        /// the others are fixed at 720 (12 h) and 1440 (24 h).
        /// </summary>
        static void SetInCityNotifications() {

            int TimeToNotfi = 360;
            int TimeToNotfi2 = 720;
            int TimeToNotfi3 = 1440;

            // When a timestamp is saved, the first delay is the time left until that timestamp
            // plus 4 hours: a value saved 3 h ago gives 60. Once the 4 hours have passed the new
            // goals are ready, so the reminder comes at once. If the difference is exactly zero,
            // the default of 360 remains.
            if (AppSettings.PlayerPrefsLoader.HasKey("TmpAchivesCycle")) {
                DateTime CycleStart = DateTime.ParseExact(AppSettings.PlayerPrefsLoader.GetString("TmpAchivesCycle"), AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                DateTime NextCycle = CycleStart.AddHours(4);
                TimeSpan SinceNextCycle = DateTime.UtcNow.Subtract(NextCycle);
                if (SinceNextCycle.TotalMinutes > 0) {
                    TimeToNotfi = 0;
                } else if (SinceNextCycle.TotalMinutes < 0) {
                    // Convert.ToInt32 rounds the fractional minutes to the nearest whole number.
                    TimeToNotfi = Convert.ToInt32(-SinceNextCycle.TotalMinutes);
                }
            }

            // Each notification gets a random Id in 0 to int.MaxValue - 1, so the three reminders
            // are scheduled separately rather than sharing one Id.
            var notificationParams = new NotificationParams {
                Id = UnityEngine.Random.Range(0, int.MaxValue),
                Delay = TimeSpan.FromMinutes(TimeToNotfi),
                Title = TranslationEngine.Instance.Trans["Notifi_Title#1"],
                Message = TranslationEngine.Instance.Trans["Notifi_InCity#2"],
                Ticker = Application.productName,
                Sound = LocalOptions.LocalOptionsMain.LocalSettings.NotificationsSound,
                Vibrate = LocalOptions.LocalOptionsMain.LocalSettings.NotificationsVibration,
                Light = true,
                SmallIcon = NotificationIcon.Bell,
                SmallIconColor = new Color(0, 0.5f, 0),
                LargeIcon = "app_icon"
            };
            Assets.SimpleAndroidNotifications.NotificationManager.SendCustom(notificationParams);

            var notificationParams2 = new NotificationParams {
                Id = UnityEngine.Random.Range(0, int.MaxValue),
                Delay = TimeSpan.FromMinutes(TimeToNotfi2),
                Title = TranslationEngine.Instance.Trans["Notifi_Title#1"],
                Message = TranslationEngine.Instance.Trans["Notifi_InCity#3"],
                Ticker = Application.productName,
                Sound = LocalOptions.LocalOptionsMain.LocalSettings.NotificationsSound,
                Vibrate = LocalOptions.LocalOptionsMain.LocalSettings.NotificationsVibration,
                Light = true,
                SmallIcon = NotificationIcon.Bell,
                SmallIconColor = new Color(0, 0.5f, 0),
                LargeIcon = "app_icon"
            };
            Assets.SimpleAndroidNotifications.NotificationManager.SendCustom(notificationParams2);

            var notificationParams3 = new NotificationParams {
                Id = UnityEngine.Random.Range(0, int.MaxValue),
                Delay = TimeSpan.FromMinutes(TimeToNotfi3),
                Title = TranslationEngine.Instance.Trans["Notifi_Title#1"],
                Message = TranslationEngine.Instance.Trans["Notifi_InCity#4"],
                Ticker = Application.productName,
                Sound = LocalOptions.LocalOptionsMain.LocalSettings.NotificationsSound,
                Vibrate = LocalOptions.LocalOptionsMain.LocalSettings.NotificationsVibration,
                Light = true,
                SmallIcon = NotificationIcon.Bell,
                SmallIconColor = new Color(0, 0.5f, 0),
                LargeIcon = "app_icon"
            };
            Assets.SimpleAndroidNotifications.NotificationManager.SendCustom(notificationParams3);

        }

        /// <summary>
        /// Uses the same delay rules as SetInCityNotifications: the first delay comes from the
        /// saved timestamp plus 4 hours, then 720 and 1440 minutes, but with the road message keys.
        /// </summary>
        static void SetRoadNotifications() {

            int TimeToNotfi = 360;
            int TimeToNotfi2 = 720;
            int TimeToNotfi3 = 1440;

            if (AppSettings.PlayerPrefsLoader.HasKey("TmpAchivesCycle")) {
                DateTime CycleStart = DateTime.ParseExact(AppSettings.PlayerPrefsLoader.GetString("TmpAchivesCycle"), AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                DateTime NextCycle = CycleStart.AddHours(4);
                TimeSpan SinceNextCycle = DateTime.UtcNow.Subtract(NextCycle);
                if (SinceNextCycle.TotalMinutes > 0) {
                    TimeToNotfi = 0;
                } else if (SinceNextCycle.TotalMinutes < 0) {
                    TimeToNotfi = Convert.ToInt32(-SinceNextCycle.TotalMinutes);
                }
            }

            var notificationParams = new NotificationParams {
                Id = UnityEngine.Random.Range(0, int.MaxValue),
                Delay = TimeSpan.FromMinutes(TimeToNotfi),
                Title = TranslationEngine.Instance.Trans["Notifi_Title#1"],
                Message = TranslationEngine.Instance.Trans["Notifi_Road#2"],
                Ticker = Application.productName,
                Sound = LocalOptions.LocalOptionsMain.LocalSettings.NotificationsSound,
                Vibrate = LocalOptions.LocalOptionsMain.LocalSettings.NotificationsVibration,
                Light = true,
                SmallIcon = NotificationIcon.Bell,
                SmallIconColor = new Color(0, 0.5f, 0),
                LargeIcon = "app_icon"
            };
            Assets.SimpleAndroidNotifications.NotificationManager.SendCustom(notificationParams);

            var notificationParams2 = new NotificationParams {
                Id = UnityEngine.Random.Range(0, int.MaxValue),
                Delay = TimeSpan.FromMinutes(TimeToNotfi2),
                Title = TranslationEngine.Instance.Trans["Notifi_Title#1"],
                Message = TranslationEngine.Instance.Trans["Notifi_Road#3"],
                Ticker = Application.productName,
                Sound = LocalOptions.LocalOptionsMain.LocalSettings.NotificationsSound,
                Vibrate = LocalOptions.LocalOptionsMain.LocalSettings.NotificationsVibration,
                Light = true,
                SmallIcon = NotificationIcon.Bell,
                SmallIconColor = new Color(0, 0.5f, 0),
                LargeIcon = "app_icon"
            };
            Assets.SimpleAndroidNotifications.NotificationManager.SendCustom(notificationParams2);

            var notificationParams3 = new NotificationParams {
                Id = UnityEngine.Random.Range(0, int.MaxValue),
                Delay = TimeSpan.FromMinutes(TimeToNotfi3),
                Title = TranslationEngine.Instance.Trans["Notifi_Title#1"],
                Message = TranslationEngine.Instance.Trans["Notifi_Road#4"],
                Ticker = Application.productName,
                Sound = LocalOptions.LocalOptionsMain.LocalSettings.NotificationsSound,
                Vibrate = LocalOptions.LocalOptionsMain.LocalSettings.NotificationsVibration,
                Light = true,
                SmallIcon = NotificationIcon.Bell,
                SmallIconColor = new Color(0, 0.5f, 0),
                LargeIcon = "app_icon"
            };
            Assets.SimpleAndroidNotifications.NotificationManager.SendCustom(notificationParams3);

        }

        /// <summary>
        /// Public and callable on its own, so it checks the notification toggle itself and clears
        /// everything pending when notifications are off.
        /// </summary>
        public static void SetNewBonusViewsNotifi() {

            if (LocalOptions.LocalOptionsMain.LocalSettings.NotificationsToggle == false) {
                Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
                return;
            }

            // Loads the ad data on demand so that StartCycle can be read here before anything else
            // has loaded it.
            if (ADS.ADSMain.ADSData == null) {
                ADS.ADSMain.LoadADSData();
            }

            DateTime ParsedDate = DateTime.ParseExact(ADS.ADSMain.ADSData.StartCycle, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
            // A bonus cycle lasts one hour from its saved start time.
            DateTime NextCycle = ParsedDate.AddHours(1);

            DateTime Now = DateTime.UtcNow;

            TimeSpan time = NextCycle.Subtract(Now);

            double TotalMinutes = time.TotalMinutes;



            // A cycle started 20 min ago gives 40. One that has already ended (or never started)
            // gives a negative span: the videos are there already, so nothing is announced.
            if (TotalMinutes < 0) {
                //логика отрицательная
                return;
            }



            // Uses the Event icon instead of Bell, unlike the scene reminders.
            var notificationParams = new NotificationParams {
                Id = UnityEngine.Random.Range(0, int.MaxValue),
                Delay = TimeSpan.FromMinutes(TotalMinutes),
                Title = TranslationEngine.Instance.Trans["Notifi_Title#1"],
                Message = TranslationEngine.Instance.Trans["Notifi_NewBonusVideo#1"],
                Ticker = Application.productName,
                Sound = LocalOptions.LocalOptionsMain.LocalSettings.NotificationsSound,
                Vibrate = LocalOptions.LocalOptionsMain.LocalSettings.NotificationsVibration,
                Light = true,
                SmallIcon = NotificationIcon.Event,
                SmallIconColor = new Color(0, 0.5f, 0),
                LargeIcon = "app_icon"
            };
            Assets.SimpleAndroidNotifications.NotificationManager.SendCustom(notificationParams);
        }


    }
}
