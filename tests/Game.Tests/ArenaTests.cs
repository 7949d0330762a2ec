using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ADS;
using AppSettings;
using Arena;
using Arena.UI;
using Characters;
using InventorySystem;
using TimelapseSystem.Bahaviors;
using TutorialSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using AchType = AchievementsSystem.Classes.AchievementsPrefs.AcivementType;

namespace Game.Tests
{
    /// <summary>
    /// The arena lobby (scene 5), the search and the arena fight (scene 6), the ticket's ad, and the
    /// tower (scene 4), reached as the game's buttons reach them, against other heroes made through
    /// the server stand-in.
    /// </summary>
    public class ArenaTests
    {
        static Characters.Parameters.ParametersClass.Parameters Hero()
        {
            return CharactersStorage.Instance.PlayerCharParams.CharParametes;
        }

        /// <summary>
        /// A hero made on a device of its own; with a Google Play id it signs in with it on the start
        /// screen first, so the server links the id.
        /// </summary>
        static void NewHero(GameRun run, string name, string playId = null)
        {
            if (playId == null)
            {
                run.NewHero(name);
                return;
            }
            run.Load(0);
            StartSceneMain start = null;
            Assert.True(run.RunUntil(() => (start = UnityEngine.Object.FindObjectOfType<StartSceneMain>()) != null && start.StartButton.activeSelf, 15f));
            string standIn = GooglePlayGames.PlayGamesPlatform.StandInUserId;
            GooglePlayGames.PlayGamesPlatform.StandInUserId = playId;
            start.ConnectSocialByButton();
            GooglePlayGames.PlayGamesPlatform.StandInUserId = standIn;
            Assert.True(run.RunUntil(() => start.StartButton.activeSelf, 15f));
            start.GetComponent<CreateCharacterScript>().CharacterName.text = name;
            start.GetComponent<CreateCharacterScript>().CreateCharacter();
            run.WaitForScene(3);
        }

        /// <summary>
        /// The other hero, its stats changed and sent to the server, then the player's own device with
        /// a new hero in the first town.
        /// </summary>
        static GameRun RivalAndHero(Action<Characters.Parameters.ParametersClass.Parameters> rival = null)
        {
            var run = new GameRun();
            if (rival != null)
            {
                run.NewHero("Rival");
                rival(Hero());
                // The scene's own earlier send may land after this one: push until the server has it.
                string strength = "\"Strength\":" + Hero().Strength;
                for (int i = 0; i < 5 && !run.ServerHero().param.Contains(strength); i++)
                {
                    CharactersStorage.SaveLocalCharParameters(true);
                    run.RunUntil(() => run.ServerHero().param.Contains(strength), 3f);
                }
                Assert.Contains(strength, run.ServerHero().param);
                run.NewDevice();
            }
            run.NewHeroInTown("Hero");
            return run;
        }

        /// <summary>
        /// Taps a button that fades to the scene, as FaderMain.StartFaderIn does for the town's.
        /// </summary>
        static void Enter(GameRun run, int buildIndex)
        {
            FaderMain.Instance.StartFaderIn(buildIndex);
            run.WaitForScene(buildIndex);
        }

        /// <summary>
        /// Plays on in quarter-second frames (real time passes too, for the server and the game's
        /// clock checks), the player closing each tutorial panel that comes up, until cond holds.
        /// </summary>
        static bool Play(Func<bool> cond, float seconds = 30f)
        {
            var clock = Stopwatch.StartNew();
            while (!cond())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    return false;
                if (TutorialSystemUpdater.Instance != null && TutorialSystemUpdater.Instance.StepBlock != null)
                    TutorialSystemUpdater.Instance.CloseStep();
                EngineHost.Frame(0.25f);
                Thread.Sleep(10);
            }
            return true;
        }

        static bool InScene(int buildIndex)
        {
            return SceneManager.GetActiveScene().buildIndex == buildIndex;
        }

        /// <summary>
        /// Plays on until the scene is the active one and its Start methods have run.
        /// </summary>
        static bool PlayTo(int buildIndex)
        {
            bool reached = Play(() => InScene(buildIndex));
            EngineHost.Frame(0.02f);
            return reached;
        }

        static Arena.Classes.ArenaClass Stored()
        {
            return JsonUtility.FromJson<Arena.Classes.ArenaClass>(PlayerPrefsLoader.GetString("Arena_Info"));
        }

        static OpponentElement[] Rows(ArenaMainSceneScript lobby)
        {
            return lobby.OpponentsContent.GetComponentsInChildren<OpponentElement>().Where(r => r.gameObject.activeSelf).ToArray();
        }

        static bool Shown(CanvasGroup canvas)
        {
            return canvas.alpha == 1f;
        }

        static int ArenaWins()
        {
            var wins = AchievementsSystem.AchievementsMain.CurrentPrefs?.Acivements.FirstOrDefault(a => a.Type == AchType.ArenaWins && !a.Tmp);
            return wins == null ? 0 : wins.Value;
        }

        [Fact]
        public void LobbyShowsSeasonLeagueGroupCountdownNewLeagueAndSeasonReward()
        {
            using (var run = new GameRun())
            {
                run.Server.RotationSeconds = 3;
                NewHero(run, "Rival", "g-rival");
                run.NewDevice();
                NewHero(run, "Hero", "g-hero");
                Enter(run, 5);
                var lobby = UnityEngine.Object.FindObjectOfType<ArenaMainSceneScript>();
                Assert.True(run.RunUntil(() => Rows(lobby).Length == 2));
                Assert.Equal("Season I", lobby.SeasonLabel.text);
                Assert.Equal("Wins: 0", lobby.WinsLabel.text);
                Assert.Equal("I", lobby.LeagueNumber.text);
                Assert.Equal(new[] { "I Rival", "II Hero" }, Rows(lobby).Select(r => r.Position.text + " " + r.Name.text));
                Assert.Equal("+70", ArenaMain.UILeagueRewards.Elements[6].CoinsText.text);
                // Avatars through Social.LoadUsers: one blank picture an id.
                Assert.True(run.RunUntil(() => Rows(lobby).All(r => r.Icon.texture.name.StartsWith("g-"))));
                Assert.Equal(new[] { "g-rival", "g-hero" }, Rows(lobby).Select(r => r.Icon.texture.name));
                // The first visit's tutorial step holds the new-league window back.
                Assert.Same(TutorialSystemUpdater.Instance.Steps[0].Panel, TutorialSystemUpdater.Instance.StepBlock);
                Assert.False(Shown(ArenaMain.UINewLeague.Canvas));
                Assert.True(Play(() => lobby.RotationTimer.text == "<1m"));

                // Back in the lobby after five won fights: the next fetch, after the group rotation,
                // gives league II.
                run.GoTo(2);
                EngineHost.RunUntil(() => false, 0.3f);
                for (int i = 0; i < 5; i++)
                    ArenaMain.AddWin();
                Enter(run, 5);
                lobby = UnityEngine.Object.FindObjectOfType<ArenaMainSceneScript>();
                Assert.Equal("Wins: 5", lobby.WinsLabel.text);
                Assert.True(Play(() => Shown(ArenaMain.UINewLeague.Canvas)));
                Assert.Equal("II", ArenaMain.UINewLeague.LeagueText.text);
                Assert.Equal("II", lobby.LeagueNumber.text);
                ArenaMain.UINewLeague.CloseWin();
                // The fetch the new league asks for answers first: a fetch sent before the season
                // ends reports the old wins again.
                EngineHost.RunUntil(() => false, 1.5f);

                // The season ends: the reward of league II is paid, and wins start again.
                int coins = Hero().Coins, bricks = Hero().Bricks, mana = Hero().Mana;
                run.Server.SeasonSeconds = 1;
                Assert.True(Play(() => Shown(ArenaMain.UINewSeason.Canvas)));
                run.Server.SeasonSeconds = 604800;
                Assert.Equal("The season is over. Your league: II.", ArenaMain.UINewSeason.Description.text);
                Assert.Equal("+20", ArenaMain.UINewSeason.RewardCoins.text);
                Assert.Equal(new[] { coins + 2000, bricks + 2, mana + 2 }, new[] { Hero().Coins, Hero().Bricks, Hero().Mana });
                Assert.Equal("Wins: 0", lobby.WinsLabel.text);
                Assert.Equal(0, Stored().Wins);

                // A fetch that lands during the fade to town (LoadData reveals the scene again)
                // does not stop the way back.
                lobby.ReturnToCity();
                lobby.LoadData();
                run.WaitForScene(2);
            }
        }

        [Fact]
        public void SearchSpendsTicketAndWonFightCountsBackInLobby()
        {
            using (var run = RivalAndHero(rival => { }))
            {
                Hero().Strength = 100;
                InventoryMain.AddItem(12);
                Enter(run, 5);
                int wins = ArenaWins();
                // Tapped as the lobby opens: the group's fetch, and the one after its new league,
                // answer around the search; the rival found stays stored for the fight.
                UnityEngine.Object.FindObjectOfType<ArenaMainSceneScript>().SearchingOpponents();
                Assert.True(PlayTo(6));
                Assert.False(Hero().InventroryItems.ContainsKey(12));

                Assert.True(Play(() => UI.EnemyInfo.EnemyInfoUI.Instance.NameText.text == "Rival"));
                Assert.True(Play(() => WinnerLabel.Instance.gameObject.activeSelf));
                Assert.Equal(1, Stored().Wins);
                Assert.Equal(wins + 1, ArenaWins());
                Assert.Empty(Stored().OpponentsForFight);
                Assert.True(Play(() => AppMetrica.Reports.Any(r => r.Json.Contains("\"Arena\":\"Win\""))));

                Assert.True(PlayTo(5));
                Assert.Equal("Wins: 1", UnityEngine.Object.FindObjectOfType<ArenaMainSceneScript>().WinsLabel.text);
            }
        }

        [Fact]
        public void NoTicketAdPaysOneSearchWithinQuotaAndLostFightGoesBackToLobby()
        {
            // On a phone set to Finnish, which writes times with dots (19.06.49).
            GameRun.InCulture("fi-FI", NoTicketAdAndLostFight);
        }

        static void NoTicketAdAndLostFight()
        {
            using (var run = RivalAndHero(rival => { rival.Strength = 100; rival.Luck = 10; }))
            {
                Enter(run, 5);
                var lobby = UnityEngine.Object.FindObjectOfType<ArenaMainSceneScript>();
                lobby.SearchingOpponents();
                Assert.True(Play(() => Shown(ArenaMain.UINoTickets.Canvas)));
                Assert.Equal(SettingsGlobal.Instance.AdsArenaTicketsLimit, ADSMain.ADSData.TicketsShowQuota);
                ArenaMain.UINoTickets.ShowAds();
                Assert.Equal(0, ADSMain.ADSData.TicketsShowQuota);
                Assert.True(PlayTo(6));

                Assert.True(Play(() => LoseLabel.Instance.gameObject.activeSelf));
                Assert.False(WinnerLabel.Instance.gameObject.activeSelf);
                Assert.Equal(0, Stored().Wins);
                Assert.True(Play(() => AppMetrica.Reports.Any(r => r.Json.Contains("\"Arena\":\"Lose\""))));
                Assert.True(PlayTo(5));

                // The quota is spent for 15 minutes: the ad is not shown again.
                lobby = UnityEngine.Object.FindObjectOfType<ArenaMainSceneScript>();
                int ads = AppMetrica.Reports.Count(r => r.Json.Contains("\"Reward\":\"Start\""));
                lobby.SearchingOpponents();
                ArenaMain.UINoTickets.ShowAds();
                Assert.False(Play(() => !InScene(5), 2f));
                Assert.True(Shown(ArenaMain.UINoTickets.Canvas));
                Assert.Equal(ads, AppMetrica.Reports.Count(r => r.Json.Contains("\"Reward\":\"Start\"")));
            }
        }

        [Fact]
        public void SearchWithNoOtherHeroFailsAndKeepsTicket()
        {
            using (var run = RivalAndHero())
            {
                InventoryMain.AddItem(12);
                Enter(run, 5);
                var lobby = UnityEngine.Object.FindObjectOfType<ArenaMainSceneScript>();
                lobby.SearchingOpponents();
                Assert.True(Play(() => ArenaMain.UISearching.CloseButton.activeSelf));
                Assert.Equal(TranslationEngine.Instance.Trans["UI_Label_SearchingOpponentsFaild"], ArenaMain.UISearching.Label.text);
                Assert.True(Shown(ArenaMain.UISearching.Canvas));
                Assert.Equal(1, Hero().InventroryItems[12].ItemCount);
                Assert.True(InScene(5));
            }
        }

        [Fact]
        public void TowerStartsItsTutorialOnce()
        {
            using (var run = new GameRun())
            {
                run.NewHeroInTown();
                Enter(run, 4);
                Assert.True(run.RunUntil(() => FaderMain.Instance.Fader.alpha == 0f, 3f));
                var tutorial = TutorialSystemUpdater.Instance;
                Assert.Same(tutorial.Steps[0].Panel, tutorial.StepBlock);
                Assert.True(tutorial.Steps[0].Panel.activeSelf);
                tutorial.CloseStep();
                Assert.Null(tutorial.StepBlock);

                run.GoTo(2);
                Enter(run, 4);
                Assert.True(TutorialSystemUpdater.Instance.Steps[0].StepComplete);
                Assert.Null(TutorialSystemUpdater.Instance.StepBlock);
            }
        }
    }
}
