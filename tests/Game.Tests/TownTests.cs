/*
 * Checks what happens on entering the town scene: healing, the city record, reminders, coins lost
 * to time away, the tutorial, achievements, the daily reward, options and the bonuses tip. Town
 * resets the game's statics, makes a new hero at distance 0 and runs the optional preparation
 * while on the road. It then loads scene 2, so the entry code sees the prepared prefs and
 * parameters. Stored times are strings in SettingsGlobal's DefaultDateTimeStringFormat. Ago writes
 * one a number of hours back in UTC, and Recent parses one and accepts it if it lies within a
 * minute of now. Row finds a goal's shown achievement row.
 */
using System;
using System.Linq;
using ADS;
using AchievementsSystem;
using AchievementsSystem.Classes;
using AchievementsSystem.UI;
using AppSettings;
using Assets.SimpleAndroidNotifications;
using Characters;
using Characters.Parameters;
using DailyRewards;
using DailyRewards.Classes;
using DailyRewards.UI;
using LocalOptions;
using TutorialSystem;
using UI.EventMessage;
using UI.Options;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Scene 2, the town: entering it, the tutorial, achievements, the daily reward, options and the
    /// bonuses tip.
    /// </summary>
    public class TownTests
    {
        static ParametersClass.Parameters Hero
        {
            get { return CharactersStorage.Instance.PlayerCharParams.CharParametes; }
        }

        static string Ago(double hours)
        {
            // UTC now minus the hours, so Ago(5.5) is five and a half hours back, formatted as the
            // game stores it.
            return DateTime.UtcNow.AddHours(-hours).ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat);
        }

        static bool Recent(string stamp)
        {
            // The invariant culture and exact format read the string back the way Ago wrote it.
            // The absolute difference accepts a stamp up to a minute either side of now.
            DateTime time = DateTime.ParseExact(stamp, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            return Math.Abs((DateTime.UtcNow - time).TotalMinutes) < 1;
        }

        /// <summary>
        /// A new hero (on the road at distance 0, so in the first town) enters the town; prepare runs
        /// on the road before that. The game's statics start as in a fresh app.
        /// </summary>
        static GameRun Town(Action prepare = null)
        {
            // Statics outlive a GameRun, so they are cleared here before it is built.
            AchievementsMain.CurrentPrefs = null;
            AchievementsMain.Leaderboards = null;
            DailyRewardsMain.DailyRewards = new DailyRewardsClass();
            BonusesTipUpdater.FailCounter = 0;
            var run = new GameRun();
            run.NewHero();
            // Distance 0 is city 1's DistanceFromStart, so the town entered is the first.
            Hero.DistanceFromStart = 0;
            if (prepare != null)
                prepare();
            run.GoTo(2);
            return run;
        }

        /// <summary>
        /// The list's shown row of the goal, or null.
        /// </summary>
        static AchievementsItem Row(Func<AchievementsPrefs.AchivementClass, bool> goal)
        {
            // SingleOrDefault throws if two shown rows match the goal and returns null if none
            // does.
            return UnityEngine.Object.FindObjectsOfType<AchievementsItem>().SingleOrDefault(r => r.gameObject.activeSelf && goal(r.Achivement));
        }

        [Fact]
        public void EnteringHealsRecordsTheCityAndSchedulesReminders()
        {
            using (var run = Town(() =>
            {
                // Health 1 lets the heal show. The coins and an event stamp 5.5 hours old set up
                // the loss for time away.
                Hero.Health = 1;
                Hero.Coins = 10000;
                PlayerPrefsLoader.SetString("LastEventOccured", Ago(5.5));
            }))
            {
                Assert.Equal(Characters.Calculations.MaxHealth.Calculate(CharactersStorage.Instance.PlayerCharParams), Hero.Health);
                Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "City1(Clone)");
                var city = AchievementsMain.CurrentPrefs.Acivements.Single(a => a.Type == AchievementsPrefs.AcivementType.CityAchive);
                Assert.Equal(1, city.ID);
                // The city goal is met but its reward is not yet claimed.
                Assert.Equal(1, city.NotReceived);
                Assert.Contains(AchievementsMain.CurrentPrefs.Acivements, a => a.Tmp && a.Type == AchievementsPrefs.AcivementType.DistanceAll);
                // Three town reminders; no bonus video one, as no bonus cycle runs.
                Assert.Equal(3, NotificationManager.Scheduled.Count);
                Assert.NotNull(TutorialSystemUpdater.Instance.StepBlock);
                // 1% a whole hour away: 5 hours of 10000 coins; the message shows hundreds.
                Assert.Equal(9500, Hero.Coins);
                Assert.Contains("5", EventMessageMain.Instance.Text.text);
                Assert.True(EventMessageMain.Instance.Panel.activeSelf);
                // The event stamp is renewed on entering.
                Assert.True(Recent(PlayerPrefsLoader.GetString("LastEventOccured")));

                // On the road, the goals' cycle over 3 hours ago: their reminder comes at once. A
                // bonus cycle started 20 minutes ago is announced at its end, whatever the zone.
                PlayerPrefsLoader.SetString("TmpAchivesCycle", Ago(7));
                // 20 / 60 of an hour is 20 minutes back.
                ADSMain.ADSData.StartCycle = Ago(20 / 60.0);
                ADSMain.SaveADSData();
                string zone = Environment.GetEnvironmentVariable("TZ");
                // The zone is changed for GoTo(3) alone. ClearCachedData makes TimeZoneInfo.Local
                // read it again, and the finally block restores it even if the scene load throws.
                Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
                TimeZoneInfo.ClearCachedData();
                try
                {
                    run.GoTo(3);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("TZ", zone);
                    TimeZoneInfo.ClearCachedData();
                }
                // Reminder 0, the goals' one, is due at once, as its cycle has ended.
                Assert.Equal(0, NotificationManager.Scheduled[0].Delay.TotalMinutes);
                // The bonus reminder is due in 40 minutes. Started 20 minutes ago, the cycle ends
                // an hour after its start. The minutes are rounded because time passes between Ago
                // and scheduling.
                Assert.Equal(40, Math.Round(NotificationManager.Scheduled[3].Delay.TotalMinutes));
            }
        }

        [Fact]
        public void CoinLossIsCappedAtAQuarter()
        {
            using (var run = Town(() =>
            {
                Hero.Coins = 10000;
                // 40 hours at 1% would take 40%, but the loss stops at a quarter: 10000 − 2500 =
                // 7500.
                PlayerPrefsLoader.SetString("LastEventOccured", Ago(40));
            }))
            {
                Assert.Equal(7500, Hero.Coins);
            }
        }

        [Fact]
        public void TutorialStepBlocksUntilClosedAndStaysDone()
        {
            using (var run = Town())
            {
                var tutorial = TutorialSystemUpdater.Instance;
                Assert.True(tutorial.Steps[0].Panel.activeSelf);
                // A step asked for while another blocks waits for its turn.
                tutorial.TutorialStep(1);
                tutorial.CloseStep();
                Assert.True(tutorial.Steps[0].StepComplete);
                // One frame lets the waiting step take the block.
                EngineHost.Frame(0.02f);
                Assert.Same(tutorial.Steps[1].Panel, tutorial.StepBlock);
                tutorial.CloseStep();
                Assert.Null(tutorial.StepBlock);

                // Entering again: nothing blocks, so the interstitial is asked for (not on the first
                // call since launch).
                ADSMain.FirstLaunch = false;
                run.GoTo(2);
                Assert.True(TutorialSystemUpdater.Instance.Steps[0].StepComplete);
                Assert.Null(TutorialSystemUpdater.Instance.StepBlock);
                Assert.NotEqual("0", ADSMain.ADSData.uAdsStartDay);
            }
        }

        [Fact]
        public void AchievementsListClaimsAndReportsToPlayGames()
        {
            // The local user is signed in before entering, so the entry code's achievement calls
            // reach PlayGamesPlatform, which records them as strings.
            using (var run = Town(() => Social.localUser.Authenticate(null)))
            {
                var ui = AchievementsMain.UI;
                Assert.Contains("unlock ACHIEVEMENT_SUMMERHAND_ID", GooglePlayGames.PlayGamesPlatform.Reports);
                // A kill adds a goal to the open list; every goal keeps a row of its own.
                AchievementsMain.AddAchiveValue(AchievementsPrefs.AcivementType.Kills, 0, 1);
                var rows = UnityEngine.Object.FindObjectsOfType<AchievementsItem>().Where(r => r.gameObject.activeSelf).ToList();
                // Compares the distinct goals among the shown rows with the number of goals, so
                // every goal must have a row.
                Assert.Equal(AchievementsMain.CurrentPrefs.Acivements.Count, rows.Select(r => r.Achivement).Distinct().Count());
                Assert.Contains("score KILLS_LEADERBOARD_ID 1", GooglePlayGames.PlayGamesPlatform.Reports);
                Assert.Contains("KILLS_LEADERBOARD_ID", PlayerPrefsLoader.GetString("LeaderboardProgress"));

                var cityRow = Row(a => a.Type == AchievementsPrefs.AcivementType.CityAchive);
                Assert.Equal(TranslationEngine.Instance.Trans["UI_GetAchiveReward"], cityRow.FillBarText.text);
                int bricks = Hero.Bricks;
                // The city goal's reward here is one brick.
                cityRow.ReceiveReward();
                Assert.Equal(bricks + 1, Hero.Bricks);
                Assert.Equal("1/1", Row(city => city.Type == AchievementsPrefs.AcivementType.CityAchive).FillBarText.text);

                // A met timed goal pays its reward and leaves the list and the timers.
                var goal = AchievementsMain.CurrentPrefs.Acivements.Single(a => a.Tmp && a.Type == AchievementsPrefs.AcivementType.DistanceAll);
                // The goals timer panel is fully visible while a timed goal runs.
                Assert.Equal(1f, AchievementsMain.GoalsTimer.CG.alpha);
                Assert.Contains(UnityEngine.Object.FindObjectsOfType<GoalsTimersItem>(), t => t.Achievement == goal && t.gameObject.activeSelf);
                // Adds the goal's full target TmpG, which meets it.
                AchievementsMain.AddAchiveValue(AchievementsPrefs.AcivementType.DistanceAll, 0, goal.TmpG);
                int coins = Hero.Coins;
                bricks = Hero.Bricks;
                Row(a => a == goal).ReceiveReward();
                // The reward type decides which counter grows by rValue.
                Assert.Equal(goal.rValue, goal.rType == AchievementsPrefs.RewardType.Coins ? Hero.Coins - coins : Hero.Bricks - bricks);
                Assert.DoesNotContain(goal, AchievementsMain.CurrentPrefs.Acivements);
                Assert.Null(Row(a => a == goal));
            }
        }

        [Fact]
        public void DailyRewardPaysTheDaysManaOnStartAndOnFocus()
        {
            string saved = null;
            using (var run = Town(() =>
            {
                // Two days rewarded, the last one 30 hours ago, between one and two days back, so
                // today's reward is due.
                saved = JsonUtility.ToJson(new DailyRewardsClass { RewardedDays = 2, PreviewsRewarded = Ago(30) });
                PlayerPrefsLoader.SetString("DailyRewards", saved);
                Hero.Mana = 0;
            }))
            {
                var popup = UnityEngine.Object.FindObjectOfType<DailyRewardsUpdater>();
                Assert.Equal(2, Hero.Mana);
                // The counter moves from 2 to 3 on entering.
                Assert.Equal(3, DailyRewardsMain.DailyRewards.RewardedDays);
                Assert.Equal("2", popup.CurrentRewardCounter.text);
                // Half a second lets the popup fade in. After CloseReward, another half second
                // lets it fade out.
                EngineHost.RunFor(0.5f);
                Assert.Equal(1f, popup.Canvas.alpha);
                popup.CloseReward();
                EngineHost.RunFor(0.5f);
                Assert.Equal(0f, popup.Canvas.alpha);

                // Back in the game a day later: the next day's mana.
                PlayerPrefsLoader.SetString("DailyRewards", JsonUtility.ToJson(new DailyRewardsClass { RewardedDays = 3, PreviewsRewarded = Ago(25) }));
                // Regaining focus runs the check again without loading the scene, reading the new
                // prefs: the counter moves from 3 to 4.
                EngineHost.ApplicationFocus(true);
                Assert.Equal(4, Hero.Mana);
                Assert.Equal(4, DailyRewardsMain.DailyRewards.RewardedDays);
            }
        }

        [Fact]
        public void DailyStreakResetsAfterTwoDays()
        {
            using (var run = Town(() =>
            {
                // The last reward 50 hours ago is more than two days back.
                PlayerPrefsLoader.SetString("DailyRewards", JsonUtility.ToJson(new DailyRewardsClass { RewardedDays = 4, PreviewsRewarded = Ago(50) }));
                Hero.Mana = 0;
            }))
            {
                Assert.Equal(0, Hero.Mana);
                Assert.Equal(0, DailyRewardsMain.DailyRewards.RewardedDays);
                // After the reset, the reward time is restamped to now.
                Assert.True(Recent(JsonUtility.FromJson<DailyRewardsClass>(PlayerPrefsLoader.GetString("DailyRewards")).PreviewsRewarded));
            }
        }

        [Fact]
        public void OptionsSwitchMusicAndNotificationsAndKeepThem()
        {
            using (var run = Town())
            {
                // With music on, the music plays on entering the scene.
                Assert.True(Audio.AudioMain.Controller.MusicSource.isPlaying);
                UnityEngine.Object.FindObjectOfType<OptionsButton>().OpenOptions();
                var options = UnityEngine.Object.FindObjectOfType<OptionsUI>();
                Assert.True(options.gameObject.activeInHierarchy);
                Assert.True(options.MusicToggle.isOn);

                options.MusicToggle.isOn = false;
                options.NotificationsToggle.isOn = false;
                // One frame lets the toggles' handlers run.
                EngineHost.Frame(0.02f);
                Assert.False(Audio.AudioMain.Controller.MusicSource.isPlaying);
                // Turning notifications off cancels the scheduled reminders.
                Assert.Empty(NotificationManager.Scheduled);
                Assert.Contains("\"NotificationsToggle\":false", PlayerPrefsLoader.GetString("LocalOptions"));

                // The next start (its settings not yet loaded) reads the saved switches: no
                // reminders, no music.
                LocalOptionsMain.LocalSettings = new LocalOptions.Classes.LocalOptionsClass();
                run.GoTo(2);
                Assert.False(LocalOptionsMain.LocalSettings.MusicToggle);
                Assert.Empty(NotificationManager.Scheduled);

                UnityEngine.Object.FindObjectOfType<OptionsButton>().OpenOptions();
                UnityEngine.Object.FindObjectOfType<OptionsUI>().MusicToggle.isOn = true;
                EngineHost.Frame(0.02f);
                Assert.True(Audio.AudioMain.Controller.MusicSource.isPlaying);

                // The shop button, after the options, opens the shop panel.
                UnityEngine.Object.FindObjectOfType<OptionsButton>().OpenShop();
                // The shop panel is a separate OptionsUI instance named OptionsShop(Clone).
                Assert.Contains(UnityEngine.Object.FindObjectsOfType<OptionsUI>(), o => o.name == "OptionsShop(Clone)" && o.gameObject.activeInHierarchy);
            }
        }

        [Fact]
        public void TimesAreReadBackUnderAnotherCulture()
        {
            // A phone set to Finnish writes times with dots (19.06.49).
            GameRun.InCulture("fi-FI", () =>
            {
                // A FailCounter of 2 is enough for the tip to show on entering.
                using (var run = Town(() => BonusesTipUpdater.FailCounter = 2))
                {
                    var tip = UnityEngine.Object.FindObjectOfType<BonusesTipUpdater>();
                    EngineHost.RunFor(0.5f);
                    Assert.Equal(Vector3.one, tip.Trans.localScale);
                    // A timed goal not met yet is only checked for its end.
                    var goal = AchievementsMain.CurrentPrefs.Acivements.First(a => a.Tmp);
                    // Claiming an unmet timed goal does nothing, and it stays in the list.
                    Row(a => a == goal).ReceiveReward();
                    Assert.Contains(goal, AchievementsMain.CurrentPrefs.Acivements);

                    // Entering again reads the goals' cycle and the daily reward's time.
                    run.GoTo(2);
                    // Reloading makes the entry code parse the stored stamps under the Finnish
                    // culture; both come out recent and readable with the invariant format.
                    Assert.True(Recent(PlayerPrefsLoader.GetString("TmpAchivesCycle")));
                    Assert.True(Recent(JsonUtility.FromJson<DailyRewardsClass>(PlayerPrefsLoader.GetString("DailyRewards")).PreviewsRewarded));
                }
            });
        }

        [Fact]
        public void BonusesTipShowsAfterTwoDeathsAtMostEveryThreeHours()
        {
            using (var run = Town(() => BonusesTipUpdater.FailCounter = 2))
            {
                var tip = UnityEngine.Object.FindObjectOfType<BonusesTipUpdater>();
                EngineHost.RunFor(0.5f);
                // Shown: still at full size (a tip not shown shrinks away).
                Assert.Equal(Vector3.one, tip.Trans.localScale);
                // Showing the tip resets the death counter.
                Assert.Equal(0, BonusesTipUpdater.FailCounter);
                tip.Close();
                EngineHost.RunFor(0.5f);
                // Unity's bool conversion of a destroyed object is false, so Close destroyed the
                // tip.
                Assert.False(tip);

                BonusesTipUpdater.FailCounter = 2;
                // A second entry well within three hours shows no tip and leaves the counter at 2.
                run.GoTo(2);
                EngineHost.RunFor(0.5f);
                Assert.Null(UnityEngine.Object.FindObjectOfType<BonusesTipUpdater>());
                Assert.Equal(2, BonusesTipUpdater.FailCounter);
            }
        }
    }
}
