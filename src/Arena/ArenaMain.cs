/*
 * Holds static references to arena UI windows and handles arena results and ticket ads. AddWin and
 * Lose queue InGame analytics events, and AddWin also increments the saved win count.
 * ShowTicketsAds either refills an exhausted ticket-ad quota after a wait or plays an ad. That
 * ad's completion callback spends one show, saves the ad data and requests new opponents.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Audio;
using AppSettings;
using Arena.UI;
using ADS;
using AppMetricaStratum;

namespace Arena
{
    public class ArenaMain
    {
        public static ArenaMainSceneScript MainScript;
        public static NewLeagueWindow UINewLeague;
        public static SeasonEndWin UINewSeason;
        public static LeagueRewards UILeagueRewards;
        public static SearchingWindow UISearching;
        public static NoTicketsWin UINoTickets;

        /// <summary>
        /// The win count is updated, with the win sound, only when Arena_Info already exists; the
        /// analytics event is queued either way.
        /// </summary>
        public static void AddWin()
        {
            if (PlayerPrefsLoader.HasKey("Arena_Info"))
            {
                AudioMain.PlayUISound("Win");
                var arenaInfo = JsonUtility.FromJson<Classes.ArenaClass>(PlayerPrefsLoader.GetString("Arena_Info"));
                arenaInfo.Wins++;
                PlayerPrefsLoader.SetString("Arena_Info", JsonUtility.ToJson(arenaInfo));
            }
            var eventAttributesParams = new Dictionary<string, object>();
            eventAttributesParams.Add("Arena", "Win");
            am_Stratum.Event("InGame", eventAttributesParams);
        }

        public static void Lose()
        {
            var eventAttributesParams = new Dictionary<string, object>();
            eventAttributesParams.Add("Arena", "Lose");
            am_Stratum.Event("InGame", eventAttributesParams);
        }

        public static void ShowTicketsAds()
        {
            // While the quota is exhausted, this call only refills it once more than 15 minutes
            // have passed since StartTicketCycle; a cycle started at 10:00 refills from 10:15 on.
            // No ad is shown on this call.
            if (ADSMain.ADSData.TicketsShowQuota <= 0)
            {
                DateTime cycleStart = DateTime.ParseExact(ADSMain.ADSData.StartTicketCycle, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                var elapsed = DateTime.UtcNow.Subtract(cycleStart);
                if (elapsed.TotalMinutes > 15)
                {
                    ADSMain.ADSData.TicketsShowQuota = SettingsGlobal.Instance.AdsArenaTicketsLimit;
                }
            }
            else
            {
                // The no-tickets window is closed before the ad starts.
                ArenaMain.UINoTickets.CloseWin();
                ADSMain.ShowAd(ADS.ADSMain.RewardedTypesClass.CallDelegate, HandleShowResult);
            }
        }

        /// <summary>
        /// When the last show is spent, the current UTC time is stored in the same invariant format
        /// that ShowTicketsAds parses, which starts the wait.
        /// </summary>
        private static void HandleShowResult()
        {
            ADSMain.ADSData.TicketsShowQuota--;
            if (ADSMain.ADSData.TicketsShowQuota <= 0)
                ADSMain.ADSData.StartTicketCycle = DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            ADSMain.SaveADSData();
            ArenaMain.MainScript.SendRequestOpponnentsRequest();
        }
    }
}
