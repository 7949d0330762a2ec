/*
 * Tracks the player's achievement progress and timed goals, saves them as JSON through
 * AppSettings.PlayerPrefsLoader, pays out their rewards and mirrors progress to Google Play Games
 * achievements and leaderboards. All state sits in static fields: CurrentPrefs holds the
 * achievement records and Leaderboards the best or running scores. LoadAchivements fills both
 * fields and SaveAchivements writes them. Game code reports events through AddAchiveValue, which
 * routes each one to a per-type updater and then saves and refreshes the UI; most updaters load
 * state first if nothing was loaded yet. A record with Received false has NotReceived rewards
 * waiting, and ReceiveReward pays them out. GenerateTempAchivements adds random temporary goals at
 * most once per four-hour cycle, and ReceiveReward calls it again when a temporary goal is claimed
 * or has expired.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using System.Globalization;

namespace AchievementsSystem
{
    /// <summary>
    /// All members are static, so every caller shares the same loaded records, leaderboard values
    /// and UI references without creating an instance.
    /// </summary>
    public class AchievementsMain
    {
        /// <summary>
        /// Persisted achievement records, both permanent and temporary (Tmp true); null until
        /// LoadAchivements runs, and SaveAchivements writes nothing while it is null.
        /// </summary>
        public static AchievementsSystem.Classes.AchievementsPrefs CurrentPrefs = null;
        /// <summary>
        /// Local copy of each leaderboard's value, keyed by board id, used to decide whether a new
        /// score is worth reporting and, for the running-total board, to hold the sum. Entries are
        /// only added or changed while the user is signed in to Google Play Games.
        /// </summary>
        public static AchievementsSystem.Classes.AchievementsLeaderboardProgress Leaderboards = null;

        /// <summary>
        /// Optional achievements screen; when set, it is redrawn after each reported event and
        /// after temporary goals change.
        /// </summary>
        public static AchievementsSystem.UI.AchievementsUpdater UI = null;
        /// <summary>
        /// Optional timer view; GenerateTempAchivements calls its LoadData at the end of every
        /// call, whether or not new goals were made.
        /// </summary>
        public static AchievementsSystem.UI.AchievementsGoalsTimers GoalsTimer = null;

        /// <summary>
        /// Distance thresholds in ascending order. AddDistanceAchiveValue relies on that order to
        /// find the next threshold above the stored best, and treats the last entry, 150000, as a
        /// cap: a reported distance at or above it is ignored.
        /// </summary>
        public static List<int> DistanceAchives = new List<int>()
        {
            500,
            1000,
            2000,
            5000,
            10000,
            15000,
            20000,
            25000,
            30000,
            40000,
            50000,
            80000,
            100000,
            150000
        };

        /// <summary>
        /// Ascending kill-count thresholds shared by the lifetime Kills record and the per-monster
        /// MonsterKill records; each threshold value is also the key looked up in the Google Play
        /// achievement map for those two types.
        /// </summary>
        public static List<int> KillsAchives = new List<int>()
        {
            5,25,125,625,
            1000,1125,1500,2000,2500,3000,4000,5000,7000,
            10000,13000,17000,20000,25000,30000,40000,50000,
            70000,100000,200000,500000,750000,1000000,1500000,2000000,5000000,
            7500000,10000000
        };

        /// <summary>
        /// Writes CurrentPrefs and then Leaderboards to PlayerPrefs as JSON, and finally asks
        /// CharactersStorage to save the local character parameters. The early returns make the
        /// order matter: with no achievement records nothing is written, and with no leaderboard
        /// state the records are saved but the leaderboards and character parameters are not.
        /// </summary>
        public static void SaveAchivements()
        {
            if (CurrentPrefs == null)
            {
                return;
            }

            AppSettings.PlayerPrefsLoader.SetString("Char_Achievements", JsonUtility.ToJson(CurrentPrefs));
            if (Leaderboards == null)
            {
                return;
            }
            
            AppSettings.PlayerPrefsLoader.SetString("LeaderboardProgress", JsonUtility.ToJson(Leaderboards));
            Characters.CharactersStorage.SaveLocalCharParameters(false);
        }

        /// <summary>
        /// Replaces both static states with what PlayerPrefs holds, or with fresh empty objects
        /// when a key is absent, so any in-memory change that was not yet saved is discarded.
        /// </summary>
        public static void LoadAchivements()
        {
            if (AppSettings.PlayerPrefsLoader.HasKey("Char_Achievements"))
            {
                CurrentPrefs = JsonUtility.FromJson<AchievementsSystem.Classes.AchievementsPrefs>(AppSettings.PlayerPrefsLoader.GetString("Char_Achievements"));
            }
            else
            {
                CurrentPrefs = new AchievementsSystem.Classes.AchievementsPrefs();
            }
            if (AppSettings.PlayerPrefsLoader.HasKey("LeaderboardProgress"))
            {
                Leaderboards = JsonUtility.FromJson<AchievementsSystem.Classes.AchievementsLeaderboardProgress>(AppSettings.PlayerPrefsLoader.GetString("LeaderboardProgress"));
                // The lookup by board id is filled from the deserialized list; if the list holds
                // the same board twice, the first entry wins.
                for (int i = 0; i < Leaderboards.LeaderboardsList.Count; i++)
                {
                    if (Leaderboards.LeaderboardsDictionary.ContainsKey(Leaderboards.LeaderboardsList[i].board) == false)
                    {
                        Leaderboards.LeaderboardsDictionary.Add(Leaderboards.LeaderboardsList[i].board, Leaderboards.LeaderboardsList[i]);
                    }
                }
            }
            else
            {
                Leaderboards = new AchievementsSystem.Classes.AchievementsLeaderboardProgress();
            }
        }

        /// <summary>
        /// Entry point for game events. ID is a city id for CityAchive and a league number for
        /// ArenaLeague, and the other types ignore it except MonsterKill, where it is the monster
        /// id. AddValue is a distance, a count or a height depending on Type. With achievements
        /// switched off in settings, the call returns before anything is changed or saved. A type
        /// without a branch here changes nothing but still triggers a save and a UI refresh.
        /// </summary>
        public static void AddAchiveValue(AchievementsSystem.Classes.AchievementsPrefs.AcivementType Type, int ID = 0, int AddValue = 1)
        {
            if (!AppSettings.SettingsGlobal.Instance.isAchievements)
            {
                return;
            }

            if (Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.CityAchive)
            {
                AddCityAchiveValue(ID, AddValue);
            }
            if (Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.Distance)
            {
                AddDistanceAchiveValue(AddValue);
            }

            if (Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.Kills)
            {
                AddKillsAchiveValue(AddValue);
            }
            if (Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.MonsterKill)
            {
                AddMonsterKillsAchiveValue(ID,AddValue);
            }
            if (Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.DistanceAll)
            {
                AddDistanceAllValue(AddValue);
            } 
            if (Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.TowerHeight)
            {
                AddTowerHeightValue(AddValue);
            }
            if (Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaLeague)
            {
                AddArenaLeague(ID);
            }           
            if (Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaWins)
            {
                AddArenaWins(AddValue);
            }
            
            // Every accepted event is written at once, so the leaderboard values changed by the
            // updaters are saved together with the records.
            SaveAchivements();
            if (UI != null)
            {
                UI.OpenAchievements(false);
            }
        }
        /// <summary>
        /// Marks a city as reached. The value is set, not added. On the first call for city 3 with
        /// AddValue 1, a record is created with Value 0, set to 1, and one reward is left waiting.
        /// A second call with 1 returns early and grants nothing. GenerateTempAchivements later
        /// treats cities whose value is exactly 1 as visited.
        /// </summary>
        private static void AddCityAchiveValue(int ID, int AddValue)
        {
            if (CurrentPrefs == null)
            {
                LoadAchivements();
            }
            AchievementsSystem.Classes.AchievementsPrefs.AchivementClass Ach = null;
            // Only a CityAchive record with the same ID matches, so each city keeps its own
            // record.
            for (int i = 0; i < CurrentPrefs.Acivements.Count; i++)
            {
                if (CurrentPrefs.Acivements[i].Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.CityAchive)
                {
                    if(CurrentPrefs.Acivements[i].ID == ID)
                    {
                        Ach = CurrentPrefs.Acivements[i];
                        break;
                    }
                }
            }
            if (Ach == null)
            {
                Ach = new AchievementsSystem.Classes.AchievementsPrefs.AchivementClass();
                Ach.Type = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.CityAchive;
                Ach.ID = ID;
                CurrentPrefs.Acivements.Add(Ach);
            }

            // The unlock is sent on every call for a mapped city, before the unchanged-value
            // check, so a repeated report sends it again. The map is keyed first by achievement
            // type and then by city id. Social.Active is cast to PlayGamesPlatform, so these calls
            // need Google Play Games to be the active social platform.
            if(UnityEngine.Social.localUser.authenticated)
            {
                if(AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary.ContainsKey(Ach.Type))
                {
                    if (AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary[Ach.Type].ContainsKey(Ach.ID))
                    {
                        string AchID = AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary[Ach.Type][Ach.ID];
                        ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).UnlockAchievement(AchID, null);
                        ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).ReportProgress(AchID, 100, onReportProgressComplete);
                    }
                }
            }

            // An unchanged value grants nothing more. A changed value sets the pending count to
            // exactly one rather than adding to it.
            if (Ach.Value == AddValue)
            {
                return;
            }
            Ach.Value = AddValue;

            Ach.Received = false;
            Ach.NotReceived = 1;
        }
        /// <summary>
        /// Keeps the highest league number in a single ArenaLeague record, taking the first such
        /// record whatever its ID. A lower or equal league changes nothing. A higher one is stored
        /// and, when signed in, unlocks the Google Play achievement mapped to that league number.
        /// No reward is queued for leagues.
        /// </summary>
        private static void AddArenaLeague(int ID)
        {
            if (CurrentPrefs == null)
            {
                LoadAchivements();
            }
            AchievementsSystem.Classes.AchievementsPrefs.AchivementClass Ach = null;
            for (int i = 0; i < CurrentPrefs.Acivements.Count; i++)
            {
                if (CurrentPrefs.Acivements[i].Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaLeague)
                {                   
                    Ach = CurrentPrefs.Acivements[i];
                    break;                    
                }
            }
            if (Ach == null)
            {
                Ach = new AchievementsSystem.Classes.AchievementsPrefs.AchivementClass();
                Ach.Type = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaLeague;
                CurrentPrefs.Acivements.Add(Ach);
            }
            if (ID > Ach.Value)
            {
                Ach.Value = ID;
                if (UnityEngine.Social.localUser.authenticated)
                {
                    if (AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary.ContainsKey(AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaLeague))
                    {
                        if (AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary[AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaLeague].ContainsKey(ID))
                        {
                            string AchID = AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary[AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaLeague][ID];
                            ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).UnlockAchievement(AchID, null);
                            ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).ReportProgress(AchID, 100, onReportProgressComplete);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Records the best single distance; a distance not above the stored best returns early, so
        /// Value only grows. Example: stored best 800, new distance 2500. The search finds 1000 as
        /// the first threshold above 800. Value becomes 2500, and since 2500 is at least 1000, one
        /// reward is queued and the achievement mapped to 1000 is unlocked. Thresholds crossed
        /// beyond the first, here 2000, are not credited in the same call.
        /// </summary>
        private static void AddDistanceAchiveValue(int AddValue)
        {
            if (CurrentPrefs == null)
            {
                LoadAchivements();
            }
            // With the list as initialised this is 150000, and such distances also leave the
            // leaderboard untouched.
            int LastDist = DistanceAchives[DistanceAchives.Count - 1];
            if (LastDist <= AddValue)
            {
                return;
            }
            AchievementsSystem.Classes.AchievementsPrefs.AchivementClass Ach = null;
            for (int i = 0; i < CurrentPrefs.Acivements.Count; i++)
            {
                if (CurrentPrefs.Acivements[i].Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.Distance)
                {
                    Ach = CurrentPrefs.Acivements[i];
                    break;
                }
            }
            if (Ach == null)
            {
                Ach = new AchievementsSystem.Classes.AchievementsPrefs.AchivementClass();
                Ach.Type = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.Distance;
                CurrentPrefs.Acivements.Add(Ach);
            }
            if (Ach.Value >= AddValue)
            {
                return;
            }

            int PrevVal = 0;
            int NewVal = 0;
            // Because the list is ascending, the first threshold greater than the old best always
            // passes the PrevVal test. NewVal therefore ends as the smallest threshold strictly
            // above the previous best, which is the old value, not the new one.
            for (int i = 0; i < DistanceAchives.Count; i++)
            {
                if (Ach.Value < DistanceAchives[i])
                {
                    if (Ach.Value >= PrevVal)
                    {
                        NewVal = DistanceAchives[i];
                        break;
                    }      
                }
                PrevVal = DistanceAchives[i];
            }          
            // The new best is stored before the leaderboard and threshold checks read it.
            Ach.Value = AddValue;
            if (UnityEngine.Social.localUser.authenticated)
            {
                // The leaderboard keeps the best raw distance locally but reports it divided by
                // 100. The division is done in integers, so 1250 is reported as 12.
                string lb = "DISTANCE_LEADERBOARD_ID";
                // A board seen for the first time gets an entry in both the dictionary and the
                // list; the list is what LoadAchivements reads back into the dictionary.
                if (Leaderboards.LeaderboardsDictionary.ContainsKey(lb) == false)
                {
                    AchievementsSystem.Classes.AchievementsLeaderboardProgress.LeaderboardClass NewLeaderBoard = new AchievementsSystem.Classes.AchievementsLeaderboardProgress.LeaderboardClass();
                    NewLeaderBoard.board = lb;
                    Leaderboards.LeaderboardsDictionary.Add(lb, NewLeaderBoard);
                    Leaderboards.LeaderboardsList.Add(NewLeaderBoard);
                }
                if (Leaderboards.LeaderboardsDictionary[lb].value < AddValue)
                {
                    Leaderboards.LeaderboardsDictionary[lb].value = AddValue;
                    ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).ReportScore(Mathf.RoundToInt(AddValue / 100), lb, onReportProgressComplete);
                }
            }
            // Each qualifying call adds one to the pending count instead of setting it, so
            // thresholds crossed in separate calls before claiming pay out together in
            // ReceiveReward.
            if (Ach.Value >= NewVal)
            {
                Ach.Received = false;
                Ach.NotReceived++;
                if (UnityEngine.Social.localUser.authenticated)
                {
                    if (AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary.ContainsKey(Ach.Type))
                    {
                        // For Distance, the Google Play map is keyed by threshold value, so only
                        // thresholds that have an entry unlock anything.
                        if (AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary[Ach.Type].ContainsKey(NewVal))
                        {
                            string AchID = AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary[Ach.Type][NewVal];
                            ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).UnlockAchievement(AchID, null);
                            ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).ReportProgress(AchID, 100, onReportProgressComplete);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Adds to the lifetime kill total and, when a temporary Kills goal exists, to its count
        /// too. Example: total 20, AddValue 10. The next threshold above 20 is 25, and the total
        /// becomes 30, which reaches 25, so one reward is queued and the achievement mapped to 25
        /// is unlocked. A temporary goal with TmpG 30 that stood at 25 reaches 35 and is flagged as
        /// well.
        /// </summary>
        private static void AddKillsAchiveValue(int AddValue)
        {
            if (CurrentPrefs == null)
            {
                LoadAchivements();
            }
            AchievementsSystem.Classes.AchievementsPrefs.AchivementClass Ach = null;
            AchievementsSystem.Classes.AchievementsPrefs.AchivementClass TmpAch = null;
            // Tmp tells the permanent record from the temporary one, and the scan stops once both
            // are found. A missing permanent record is created below, but a missing temporary one
            // is not, because temporary goals come only from GenerateTempAchivements.
            for (int i = 0; i < CurrentPrefs.Acivements.Count; i++)
            {
                if (CurrentPrefs.Acivements[i].Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.Kills)
                {
                    if (CurrentPrefs.Acivements[i].Tmp == false)
                    {
                        Ach = CurrentPrefs.Acivements[i];
                    }
                    else
                    {
                        TmpAch = CurrentPrefs.Acivements[i];
                    }
                    if(Ach != null && TmpAch != null)
                    {
                        break;
                    }
                }
            }
            if (Ach == null)
            {
                Ach = new AchievementsSystem.Classes.AchievementsPrefs.AchivementClass();
                Ach.Type = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.Kills;
                CurrentPrefs.Acivements.Add(Ach);
            }

            int PrevVal = 0;
            int NewValKey = 0;
            // NewValKey is read from the list before the total is increased, so it is the first
            // threshold above the old total.
            for (int i = 0; i < KillsAchives.Count; i++)
            {
                NewValKey = KillsAchives[i];
                if (Ach.Value < KillsAchives[i])
                {
                    if (Ach.Value >= PrevVal)
                    {
                        break;
                    }                    
                }
                PrevVal = KillsAchives[i];
            }
            Ach.Value += AddValue;

            if(TmpAch != null)
            {
                TmpAch.Value += AddValue;
            }

            // The kills board holds the lifetime total and is reported only when the total exceeds
            // the stored board value.
            if (UnityEngine.Social.localUser.authenticated)
            {
                string lb = "KILLS_LEADERBOARD_ID";
                if (Leaderboards.LeaderboardsDictionary.ContainsKey(lb) == false)
                {
                    AchievementsSystem.Classes.AchievementsLeaderboardProgress.LeaderboardClass NewLeaderBoard = new AchievementsSystem.Classes.AchievementsLeaderboardProgress.LeaderboardClass();
                    NewLeaderBoard.board = lb;
                    Leaderboards.LeaderboardsDictionary.Add(lb, NewLeaderBoard);
                    Leaderboards.LeaderboardsList.Add(NewLeaderBoard);
                }
                if (Leaderboards.LeaderboardsDictionary[lb].value < Ach.Value)
                {
                    Leaderboards.LeaderboardsDictionary[lb].value = Ach.Value;
                    ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).ReportScore(Ach.Value, lb, onReportProgressComplete);
                }
            }

            if (Ach.Value >= NewValKey)
            {
                Ach.Received = false;
                Ach.NotReceived++;
                if (UnityEngine.Social.localUser.authenticated)
                {
                    if (AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary.ContainsKey(Ach.Type))
                    {
                        if (AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary[Ach.Type].ContainsKey(NewValKey))
                        {
                            string AchID = AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary[Ach.Type][NewValKey];
                            ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).UnlockAchievement(AchID, null);
                            ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).ReportProgress(AchID, 100, onReportProgressComplete);
                        }
                    }
                }
            }

            // The temporary goal pays once: it is flagged only after its count reaches TmpG and
            // while nothing is pending, so more kills after that add nothing. Its end time is not
            // checked here; ReceiveReward drops it once it has expired.
            if(TmpAch != null)
            {
                if(TmpAch.Value >= TmpAch.TmpG)
                {
                    if (TmpAch.NotReceived == 0)
                    {
                        TmpAch.Received = false;
                        TmpAch.NotReceived = 1;
                    }
                }
            }
        }
        /// <summary>
        /// Adds to the lifetime arena win total and to any temporary ArenaWins goal, and reports
        /// the total to its leaderboard. Unlike Kills, no permanent reward is queued here; only the
        /// temporary goal can be flagged.
        /// </summary>
        private static void AddArenaWins(int AddValue)
        {
            if (CurrentPrefs == null)
            {
                LoadAchivements();
            }
            AchievementsSystem.Classes.AchievementsPrefs.AchivementClass Ach = null;
            AchievementsSystem.Classes.AchievementsPrefs.AchivementClass TmpAch = null;
            for (int i = 0; i < CurrentPrefs.Acivements.Count; i++)
            {
                if (CurrentPrefs.Acivements[i].Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaWins)
                {
                    if (CurrentPrefs.Acivements[i].Tmp == false)
                    {
                        Ach = CurrentPrefs.Acivements[i];
                    }
                    else
                    {
                        TmpAch = CurrentPrefs.Acivements[i];
                    }
                    if (Ach != null && TmpAch != null)
                    {
                        break;
                    }
                }
            }
            if (Ach == null)
            {
                Ach = new AchievementsSystem.Classes.AchievementsPrefs.AchivementClass();
                Ach.Type = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaWins;
                CurrentPrefs.Acivements.Add(Ach);
            }

            int PrevVal = 0;
            int NewValKey = 0;
            int PowMain = 1;
            while (true)
            {
                NewValKey = (int)Mathf.Pow(10, PowMain);
                if (Ach.Value < NewValKey)
                {
                    if (Ach.Value >= PrevVal)
                    {
                        break;
                    }
                }
                PrevVal = NewValKey;
                PowMain++;
            }           
            Ach.Value += AddValue;

            if (TmpAch != null)
            {
                TmpAch.Value += AddValue;
            }

            // Same rule as the kills board: the lifetime total is reported only when it exceeds
            // the stored value.
            if (UnityEngine.Social.localUser.authenticated)
            {
                string lb = "ARENA_WINS_LEADERBOARD_ID";
                if (Leaderboards.LeaderboardsDictionary.ContainsKey(lb) == false)
                {
                    AchievementsSystem.Classes.AchievementsLeaderboardProgress.LeaderboardClass NewLeaderBoard = new AchievementsSystem.Classes.AchievementsLeaderboardProgress.LeaderboardClass();
                    NewLeaderBoard.board = lb;
                    Leaderboards.LeaderboardsDictionary.Add(lb, NewLeaderBoard);
                    Leaderboards.LeaderboardsList.Add(NewLeaderBoard);
                }
                if (Leaderboards.LeaderboardsDictionary[lb].value < Ach.Value)
                {
                    Leaderboards.LeaderboardsDictionary[lb].value = Ach.Value;
                    ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).ReportScore(Ach.Value, lb, onReportProgressComplete);
                }
            }

            // Flagged once when the temporary win count reaches TmpG and nothing is pending, as
            // for temporary kill goals.
            if (TmpAch != null)
            {
                if (TmpAch.Value >= TmpAch.TmpG)
                {
                    if (TmpAch.NotReceived == 0)
                    {
                        TmpAch.Received = false;
                        TmpAch.NotReceived = 1;
                    }
                }
            }
        }
        /// <summary>
        /// Keeps per-monster kill counts. Records match only when their ID equals the monster id,
        /// so each monster has its own permanent record and its own temporary goal. The permanent
        /// count uses the same thresholds as lifetime kills. The Google Play map for MonsterKill is
        /// keyed by threshold rather than by monster id, and this type has no leaderboard.
        /// </summary>
        private static void AddMonsterKillsAchiveValue(int ID,int AddValue)
        {
            if (CurrentPrefs == null)
            {
                LoadAchivements();
            }
            AchievementsSystem.Classes.AchievementsPrefs.AchivementClass Ach = null;
            AchievementsSystem.Classes.AchievementsPrefs.AchivementClass TmpAch = null;
            for (int i = 0; i < CurrentPrefs.Acivements.Count; i++)
            {
                if (CurrentPrefs.Acivements[i].Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.MonsterKill)
                {
                    if (CurrentPrefs.Acivements[i].ID == ID)
                    {
                        if (CurrentPrefs.Acivements[i].Tmp == false)
                        {
                            Ach = CurrentPrefs.Acivements[i];
                        }
                        else
                        {
                            TmpAch = CurrentPrefs.Acivements[i];
                        }

                        if (Ach != null && TmpAch != null)
                        {
                            break;
                        }
                    }
                }
            }
            if (Ach == null)
            {
                Ach = new AchievementsSystem.Classes.AchievementsPrefs.AchivementClass();
                Ach.Type = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.MonsterKill;
                Ach.ID = ID;
                CurrentPrefs.Acivements.Add(Ach);
            }          

            // As in the kills updater, NewVal is the first threshold above the count before
            // adding. For example, 4 kills plus 1 gives threshold 5, and the new count of 5 queues
            // one reward.
            int PrevVal = 0;
            int NewVal = 0;
            for (int i = 0; i < KillsAchives.Count; i++)
            {
                NewVal = KillsAchives[i];
                if (Ach.Value < KillsAchives[i])
                {
                    if (Ach.Value >= PrevVal)
                    {
                        break;
                    }                   
                }
                PrevVal = KillsAchives[i];
            }
            Ach.Value += AddValue;

            if (TmpAch != null)
            {
                TmpAch.Value += AddValue;
            }

            if (Ach.Value >= NewVal)
            {
                Ach.Received = false;
                Ach.NotReceived++;
                if (UnityEngine.Social.localUser.authenticated)
                {
                    if (AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary.ContainsKey(Ach.Type))
                    {
                        if (AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary[Ach.Type].ContainsKey(NewVal))
                        {
                            string AchID = AppSettings.SettingsGlobal.Instance.GPlayAchivementsDictionary[Ach.Type][NewVal];
                            ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).UnlockAchievement(AchID, null);
                            ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).ReportProgress(AchID, 100, onReportProgressComplete);
                        }
                    }
                }
            }

            // A temporary goal for this monster is flagged once its count reaches TmpG, and only
            // while nothing is pending.
            if (TmpAch != null)
            {
                if (TmpAch.Value >= TmpAch.TmpG)
                {
                    if(TmpAch.NotReceived == 0)
                    {
                        TmpAch.Received = false;
                        TmpAch.NotReceived = 1;
                    }
                }
            }
        }
        /// <summary>
        /// Adds travelled distance to the first DistanceAll record found and to a running-total
        /// leaderboard. No record is created here, so without a generated goal only the leaderboard
        /// changes. Example: a goal with TmpG 2000 and Value 1800 gets 300 and reaches 2100, so one
        /// reward is flagged if none is pending.
        /// </summary>
        private static void AddDistanceAllValue(int AddValue)
        {
            if (CurrentPrefs == null)
            {
                LoadAchivements();
            }
            AchievementsSystem.Classes.AchievementsPrefs.AchivementClass Ach = null;
            for (int i = 0; i < CurrentPrefs.Acivements.Count; i++)
            {
                if (CurrentPrefs.Acivements[i].Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.DistanceAll)
                {
                    Ach = CurrentPrefs.Acivements[i];
                    break;
                }
            }
            if (Ach != null)
            {
                Ach.Value += AddValue;
            }
            // Unlike the best-distance board, this board accumulates: every call adds AddValue to
            // the stored sum and reports the sum divided by 100 in integers. For example, a stored
            // 1250 plus 100 becomes 1350 and is reported as 13. The sum only grows while the user
            // is signed in, because this block is skipped otherwise.
            if (UnityEngine.Social.localUser.authenticated)
            {
                string lb = "DISTANCE_ALL_LEADERBOARD_ID";
                if (Leaderboards.LeaderboardsDictionary.ContainsKey(lb) == false)
                {
                    AchievementsSystem.Classes.AchievementsLeaderboardProgress.LeaderboardClass NewLeaderBoard = new AchievementsSystem.Classes.AchievementsLeaderboardProgress.LeaderboardClass();
                    NewLeaderBoard.board = lb;
                    Leaderboards.LeaderboardsDictionary.Add(lb, NewLeaderBoard);
                    Leaderboards.LeaderboardsList.Add(NewLeaderBoard);
                }
                int NewResValue = Leaderboards.LeaderboardsDictionary[lb].value;
                NewResValue += AddValue;

                Leaderboards.LeaderboardsDictionary[lb].value = NewResValue;
                ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).ReportScore(Mathf.RoundToInt(NewResValue / 100), lb, onReportProgressComplete);
            }

            if (Ach != null)
            {
                if (Ach.Value >= Ach.TmpG)
                {
                    if (Ach.NotReceived == 0)
                    {
                        Ach.Received = false;
                        Ach.NotReceived = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Reports the latest tower height as it is and overwrites the stored board value even when
        /// the new height is lower. It touches no achievement record and does not call
        /// LoadAchivements, so Leaderboards must already be loaded.
        /// </summary>
        private static void AddTowerHeightValue(int AddValue)
        {
            if (UnityEngine.Social.localUser.authenticated)
            {
                string lb = "TOWER_HEIGHT_LEADERBOARD_ID";
                if (Leaderboards.LeaderboardsDictionary.ContainsKey(lb) == false)
                {
                    AchievementsSystem.Classes.AchievementsLeaderboardProgress.LeaderboardClass NewLeaderBoard = new AchievementsSystem.Classes.AchievementsLeaderboardProgress.LeaderboardClass();
                    NewLeaderBoard.board = lb;
                    Leaderboards.LeaderboardsDictionary.Add(lb, NewLeaderBoard);
                    Leaderboards.LeaderboardsList.Add(NewLeaderBoard);
                }
                Leaderboards.LeaderboardsDictionary[lb].value = AddValue;
                ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).ReportScore(AddValue, lb, onReportProgressComplete);
            }            
        }

        /// <summary>
        /// Pays out waiting rewards: the gain is NotReceived times rValue in the chosen currency,
        /// so two pending rewards of 500 coins add 1000 coins. Emerald rewards go to the Mana
        /// parameter. After payout the record is marked claimed. A temporary record is removed and
        /// GenerateTempAchivements is asked for new goals, but new goals only appear if the
        /// four-hour cycle has passed.
        /// </summary>
        public static void ReceiveReward(AchievementsSystem.Classes.AchievementsPrefs.AchivementClass Achivement)
        {
            if (Achivement.Received == false)
            {
                if (Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Bricks)
                {
                    Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks += Achivement.NotReceived * Achivement.rValue;
                }
                else if (Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins)
                {
                    Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins += Achivement.NotReceived * Achivement.rValue;
                }
                else if (Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Emeralds)
                {
                    Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Mana += Achivement.NotReceived * Achivement.rValue;
                }
                // Clearing the count before saving makes each queued reward pay exactly once.
                Achivement.Received = true;
                Achivement.NotReceived = 0;
                if (Achivement.Tmp == true)
                {
                    CurrentPrefs.Acivements.Remove(Achivement);
                    GenerateTempAchivements();
                    UI.OpenAchievements(true);
                }
                SaveAchivements();
                Audio.AudioMain.PlaySound("Fanfare");
            }
            else
            {
                // Claimed records land here, and so do unfinished temporary goals, because
                // generated goals start with Received true. For a temporary goal, End is parsed
                // with the settings' format and compared with the current UTC time. Once that time
                // has passed, the goal is dropped and the goals are regenerated, saved and
                // redrawn. Calling this on an unfinished, unexpired goal changes nothing.
                if(Achivement.Tmp == true)
                {
                    DateTime EndTime = DateTime.ParseExact(Achivement.End, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                    if (DateTime.Compare(EndTime, DateTime.UtcNow) < 0)
                    {
                        CurrentPrefs.Acivements.Remove(Achivement);
                        GenerateTempAchivements();
                        SaveAchivements();
                        if (UI != null)
                        {
                            if (UI.gameObject.activeSelf == true)
                            {
                                UI.OpenAchievements(true);
                            }
                        }
                    }
                }
            }               
        }

        /// <summary>
        /// Rolls new temporary goals when no cycle start is stored or more than four hours have
        /// passed since it. For example, a cycle started at 08:00 UTC allows the next generation
        /// just after 12:00 UTC.
        /// </summary>
        public static void GenerateTempAchivements()
        {
            if (CurrentPrefs == null)
            {
                LoadAchivements();
            }
            bool Generate = false;
            if (AppSettings.PlayerPrefsLoader.HasKey("TmpAchivesCycle"))
            {
                DateTime CycleStart = DateTime.ParseExact(AppSettings.PlayerPrefsLoader.GetString("TmpAchivesCycle"), AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                DateTime NextCycle = CycleStart.AddHours(4);

                if (DateTime.Compare(NextCycle, System.DateTime.UtcNow) < 0)
                {
                    Generate = true;
                }                
            }
            else
            {
                Generate = true;
            }
            if (Generate == true)
            {
                // The new cycle start is stored before any goal is built, so another call within
                // four hours returns without changes even if fewer goals were produced this time.
                AppSettings.PlayerPrefsLoader.SetString("TmpAchivesCycle", DateTime.UtcNow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture));
                List<int> CityPool = new List<int>();
                // Existing temporary records are not removed here; ReceiveReward drops them when
                // they are claimed or have expired.
                Dictionary<AchievementsSystem.Classes.AchievementsPrefs.AcivementType, AchievementsSystem.Classes.AchievementsPrefs.AchivementClass> CurrentTmpAchives = new Dictionary<AchievementsSystem.Classes.AchievementsPrefs.AcivementType, AchievementsSystem.Classes.AchievementsPrefs.AchivementClass>();
                for (int i = 0; i < CurrentPrefs.Acivements.Count; i++)
                {
                    if(CurrentPrefs.Acivements[i] == null)
                    {
                        continue;
                    }
                    if(CurrentPrefs.Acivements[i].Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.CityAchive)
                    {
                        if(CurrentPrefs.Acivements[i].Value == 1)
                        {
                            CityPool.Add(CurrentPrefs.Acivements[i].ID);
                        }
                    }
                }
                // CityPool holds the ids of cities whose record value is exactly 1, as set by
                // AddCityAchiveValue, and city 1 is used when none qualifies. Its size also scales
                // several coin rewards below.
                if (CityPool.Count == 0)
                {
                    CityPool.Add(1);
                }

                List<int> MonsterPoll = new List<int>();
                // One random enemy is picked from each city's EnemiesInArea and kept only if
                // EnemyDictionary knows it and its ChanceToMeet is above 15; two cities can
                // contribute the same monster. If every pick is rejected, no monster goal is made
                // this cycle.
                for (int i = 0; i < CityPool.Count; i++)
                {
                    int RandEnemy = UnityEngine.Random.Range(0, AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityPool[i]].EnemiesInArea.Count);
                    int Monster = AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityPool[i]].EnemiesInArea[RandEnemy];
                    if (AppSettings.SettingsGlobal.Instance.EnemyDictionary.ContainsKey(Monster))
                    {
                        if (AppSettings.SettingsGlobal.Instance.EnemyDictionary[Monster].ChanceToMeet <= 15)
                        {
                            continue;
                        }
                        MonsterPoll.Add(Monster);
                    }
                }
                if(MonsterPoll.Count > 0)
                {
                    AchievementsSystem.Classes.AchievementsPrefs.AchivementClass Ach = null;
                    if (CurrentTmpAchives.ContainsKey(AchievementsSystem.Classes.AchievementsPrefs.AcivementType.MonsterKill))
                    {
                        Ach = CurrentTmpAchives[AchievementsSystem.Classes.AchievementsPrefs.AcivementType.MonsterKill];
                    }
                    else
                    {
                        Ach = new AchievementsSystem.Classes.AchievementsPrefs.AchivementClass();
                        CurrentTmpAchives.Add(AchievementsSystem.Classes.AchievementsPrefs.AcivementType.MonsterKill, Ach);
                        CurrentPrefs.Acivements.Add(Ach);
                    }
                    Ach.Type = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.MonsterKill;
                    Ach.Tmp = true;

                    // The goal targets one monster from the pool. End falls 60 to 180 minutes from
                    // now, because the integer Random.Range excludes its upper bound.
                    Ach.ID = MonsterPoll[UnityEngine.Random.Range(0, MonsterPoll.Count)];
                    DateTime EndDate = System.DateTime.UtcNow.AddMinutes(UnityEngine.Random.Range(60, 181));
                    Ach.End = EndDate.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                    // TmpG is 5, 10, 15 or 20 kills. Targets of 5 and 10 always pay coins worth
                    // TmpG times twice the monster's coin value; for example, 10 kills of a
                    // monster worth 3 coins gives 60. Larger targets pay one brick with a
                    // one-in-three chance, since Range(1,4) gives 1, 2 or 3, and those coins
                    // otherwise.
                    Ach.TmpG = 5 + UnityEngine.Random.Range(0, 4) * 5;

                    if (Ach.TmpG >= 5 && Ach.TmpG < 15)
                    {
                        Ach.rType = AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins;
                        Ach.rValue = Ach.TmpG * AppSettings.SettingsGlobal.Instance.EnemyDictionary[Ach.ID].Parameters.CharParametes.Coins*2;
                    }
                    else
                    {
                        if(UnityEngine.Random.Range(1,4) == 1)
                        {
                            Ach.rType = AchievementsSystem.Classes.AchievementsPrefs.RewardType.Bricks;
                            Ach.rValue = 1;
                        }
                        else
                        {
                            Ach.rType = AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins;
                            Ach.rValue = Ach.TmpG * AppSettings.SettingsGlobal.Instance.EnemyDictionary[Ach.ID].Parameters.CharParametes.Coins*2;
                        }
                    }
                    // Each new goal starts at zero progress, marked claimed with nothing pending,
                    // so it pays only after an updater sees it reach TmpG.
                    Ach.Value = 0;
                    Ach.Received = true;
                    Ach.NotReceived = 0;
                }               


                // Range(1,3) yields 1 or 2, so a temporary Kills goal is offered in about half of
                // the cycles. Its target is 25 to 50 in steps of 5. Targets of 25 and 30 always
                // pay TmpG times 200 coins per visited city; for example, 30 kills with two cities
                // gives 12000. Larger targets pay one brick one time in three and those coins
                // otherwise.
                if (UnityEngine.Random.Range(1, 3) == 1)
                {
                    AchievementsSystem.Classes.AchievementsPrefs.AchivementClass Ach = null;
                    if (CurrentTmpAchives.ContainsKey(AchievementsSystem.Classes.AchievementsPrefs.AcivementType.Kills))
                    {
                        Ach = CurrentTmpAchives[AchievementsSystem.Classes.AchievementsPrefs.AcivementType.Kills];
                    }
                    else
                    {
                        Ach = new AchievementsSystem.Classes.AchievementsPrefs.AchivementClass();
                        CurrentTmpAchives.Add(AchievementsSystem.Classes.AchievementsPrefs.AcivementType.Kills, Ach);
                        CurrentPrefs.Acivements.Add(Ach);
                    }
                    Ach.Type = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.Kills;
                    Ach.Tmp = true;

                    DateTime EndDate = System.DateTime.UtcNow.AddMinutes(UnityEngine.Random.Range(60, 181));
                    Ach.End = EndDate.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                    Ach.TmpG = 25 + UnityEngine.Random.Range(0, 6) * 5;

                    if (Ach.TmpG >= 25 && Ach.TmpG < 35)
                    {
                        Ach.rType = AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins;
                        Ach.rValue = Ach.TmpG * ((CityPool.Count*2) * 100);
                    }
                    else
                    {
                        if (UnityEngine.Random.Range(1, 4) == 1)
                        {
                            Ach.rType = AchievementsSystem.Classes.AchievementsPrefs.RewardType.Bricks;
                            Ach.rValue = 1;
                        }
                        else
                        {
                            Ach.rType = AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins;
                            Ach.rValue = Ach.TmpG * ((CityPool.Count * 2) * 100);
                        }
                    }
                    Ach.Value = 0;
                    Ach.Received = true;
                    Ach.NotReceived = 0;
                }

                // A DistanceAll goal is made in every generated cycle.
                AchievementsSystem.Classes.AchievementsPrefs.AchivementClass DistanceAllAch = null;
                if (CurrentTmpAchives.ContainsKey(AchievementsSystem.Classes.AchievementsPrefs.AcivementType.DistanceAll))
                {
                    DistanceAllAch = CurrentTmpAchives[AchievementsSystem.Classes.AchievementsPrefs.AcivementType.DistanceAll];
                }
                else
                {
                    DistanceAllAch = new AchievementsSystem.Classes.AchievementsPrefs.AchivementClass();
                    CurrentTmpAchives.Add(AchievementsSystem.Classes.AchievementsPrefs.AcivementType.DistanceAll, DistanceAllAch);
                    CurrentPrefs.Acivements.Add(DistanceAllAch);
                }
                DistanceAllAch.Type = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.DistanceAll;
                DistanceAllAch.Tmp = true;
                DateTime DistanceAllEndDate = System.DateTime.UtcNow.AddMinutes(UnityEngine.Random.Range(60, 181));
                DistanceAllAch.End = DistanceAllEndDate.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                // With one visited city the target is 500 to 5500 in steps of 500, and each extra
                // city raises the lowest possible multiplier by one. Example with one city and a
                // draw of 3: (5 + 15) * 100 = 2000.
                DistanceAllAch.TmpG = (5 + UnityEngine.Random.Range(CityPool.Count - 1, 11) * 5)*100;

                // The lower bound always holds, so with one city only the top target of 5500 can
                // pay a brick. Coin rewards use the target in hundreds: 2000 with one city pays 20
                // * 200 = 4000 coins.
                if (DistanceAllAch.TmpG >= 0 && DistanceAllAch.TmpG <= 5000)
                {
                    DistanceAllAch.rType = AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins;
                    DistanceAllAch.rValue = (DistanceAllAch.TmpG / 100) * ((CityPool.Count * 2) * 100);
                }
                else
                {
                    if (UnityEngine.Random.Range(1, 4) == 1)
                    {
                        DistanceAllAch.rType = AchievementsSystem.Classes.AchievementsPrefs.RewardType.Bricks;
                        DistanceAllAch.rValue = 1;
                    }
                    else
                    {
                        DistanceAllAch.rType = AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins;
                        DistanceAllAch.rValue = (DistanceAllAch.TmpG / 100) * ((CityPool.Count * 2) * 100);
                    }
                }
                DistanceAllAch.Value = 0;
                DistanceAllAch.Received = true;
                DistanceAllAch.NotReceived = 0;

                // A temporary ArenaWins goal is also offered in about half of the cycles, with a
                // target of 5 to 25 wins in steps of 5. Targets of 5 and 10 always pay TmpG times
                // 200 coins per visited city, and larger targets pay a brick one time in three.
                if (UnityEngine.Random.Range(1, 3) == 1)
                {
                    AchievementsSystem.Classes.AchievementsPrefs.AchivementClass Ach = null;
                    if (CurrentTmpAchives.ContainsKey(AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaWins))
                    {
                        Ach = CurrentTmpAchives[AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaWins];
                    }
                    else
                    {
                        Ach = new AchievementsSystem.Classes.AchievementsPrefs.AchivementClass();
                        CurrentTmpAchives.Add(AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaWins, Ach);
                        CurrentPrefs.Acivements.Add(Ach);
                    }
                    Ach.Type = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaWins;
                    Ach.Tmp = true;

                    DateTime EndDate = System.DateTime.UtcNow.AddMinutes(UnityEngine.Random.Range(60, 181));
                    Ach.End = EndDate.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                    Ach.TmpG = 5 + UnityEngine.Random.Range(0, 5) * 5;

                    if (Ach.TmpG >= 5 && Ach.TmpG < 15)
                    {
                        Ach.rType = AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins;
                        Ach.rValue = Ach.TmpG * ((CityPool.Count * 2) * 100);
                    }
                    else
                    {
                        if (UnityEngine.Random.Range(1, 4) == 1)
                        {
                            Ach.rType = AchievementsSystem.Classes.AchievementsPrefs.RewardType.Bricks;
                            Ach.rValue = 1;
                        }
                        else
                        {
                            Ach.rType = AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins;
                            Ach.rValue = Ach.TmpG * ((CityPool.Count * 2) * 100);
                        }
                    }
                    Ach.Value = 0;
                    Ach.Received = true;
                    Ach.NotReceived = 0;
                }

                // The save and the UI refresh happen only when goals were generated, but the timer
                // below is reloaded on every call.
                SaveAchivements();
                if (UI != null)
                {
                    if (UI.gameObject.activeSelf == true)
                    {
                        UI.OpenAchievements(false);
                    }
                }
            }

            if(GoalsTimer != null)
            {
                GoalsTimer.LoadData();
            }
        }

        /// <summary>
        /// Completion callback passed to every Google Play score and progress report; it ignores
        /// the success flag.
        /// </summary>
        public static void onReportProgressComplete(bool stat)
        {

        }
    }
}
