using System;
using System.Globalization;
using TimelapseSystem.Bahaviors;
using UnityEngine;

namespace TimelapseSystem
{
    /// <summary>
    /// Keeps the time of the hero's last road event in PlayerPrefs "LastEventOccured"
    /// (DefaultDateTimeStringFormat, UTC). On start it reads that time, lets BackgroundEventBehavior
    /// pay for the time away (an hour or more), and stamps the present time.
    /// </summary>
    public class TimelapseMain : MonoBehaviour
    {
        public static DateTime LastEventOccured = DateTime.UtcNow;

        void Start()
        {
            LastEventOccured = DateTime.UtcNow;
            if (AppSettings.PlayerPrefsLoader.HasKey("LastEventOccured") && AppSettings.PlayerPrefsLoader.GetString("LastEventOccured") != string.Empty)
            {
                LastEventOccured = DateTime.ParseExact(AppSettings.PlayerPrefsLoader.GetString("LastEventOccured"), AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
            }
            BackgroundEventBehavior.EventOccured();
            Stamp();
        }

        /// <summary>
        /// Sets LastEventOccured to now and saves it.
        /// </summary>
        public static void Stamp()
        {
            LastEventOccured = DateTime.UtcNow;
            AppSettings.PlayerPrefsLoader.SetString("LastEventOccured", LastEventOccured.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture));
        }
    }
}
