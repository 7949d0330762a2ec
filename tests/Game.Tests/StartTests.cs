/*
 * Drives the app's start through a GameRun to check how a hero is created, signed in, restored and
 * saved against the game server, reading results from PlayerPrefs, CharactersStorage and the
 * server's stored copy of the hero. Each test builds its own GameRun in a using block, loads scene
 * 0 and waits for scene 1 (the creator), scene 2 (a town) or scene 3 (the road). Restart,
 * NewDevice and server swaps between loads stand for a later start, another device or a server
 * that lost its accounts. Scene and Hero are read on each call, not cached, so they reflect the
 * state after a restart.
 */
using System;
using System.Globalization;
using Characters;
using Characters.Generator;
using Characters.Generator.Classes;
using Characters.Parameters;
using SystemMessage;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Scene 1 and the hero (StartSceneMain, CreateCharacterScript, the generator, CharactersStorage)
    /// against the server stand-in: create, sign in, restore, link Google Play, save.
    /// </summary>
    public class StartTests
    {
        static int Scene()
        {
            return SceneManager.GetActiveScene().buildIndex;
        }

        static ParametersClass.Parameters Hero()
        {
            return CharactersStorage.Instance.PlayerCharParams.CharParametes;
        }

        /// <summary>
        /// A first start up to the creator, with the loader gone and the Start button shown.
        /// </summary>
        static StartSceneMain Creator(GameRun run)
        {
            run.Load(0);
            // Waits until the StartSceneMain exists and its Start button is active; the pattern
            // variable s lives only inside the lambda, so the object is found again on return.
            Assert.True(run.RunUntil(() => UnityEngine.Object.FindObjectOfType<StartSceneMain>() is StartSceneMain s && s.StartButton.activeSelf));
            return UnityEngine.Object.FindObjectOfType<StartSceneMain>();
        }

        [Fact]
        public void CreateHeroWithLooksStoresItAndLoadsTheRoad()
        {
            using (var run = new GameRun())
            {
                StartSceneMain start = Creator(run);
                var creator = start.GetComponent<CreateCharacterScript>();
                // The body generated on reaching the creator has its skin sprite loaded under a
                // path built from the recipe's SkinType.
                Assert.Contains("PixeledCharacters/Male/Bodies/Body_Skin" + GeneratorMain.LastBody.Recipe.SkinType, GeneratorMain.LastBody.LoadedElements.Keys);
                string initial = GeneratorMain.GenerateRecipe();
                // Index 1 steps to a newly generated look; the recipe is captured after this first
                // step so the walk back can be checked against it, then the second step leaves two
                // looks behind the current one.
                creator.CharacterSpriteSelect(1);
                string first = GeneratorMain.GenerateRecipe();
                creator.CharacterSpriteSelect(1);
                // Previous walks back through the looks shown before: the one before the current, then the first.
                creator.CharacterSpriteSelect(0);
                Assert.Equal(first, GeneratorMain.GenerateRecipe());
                creator.CharacterSpriteSelect(0);
                Assert.Equal(initial, GeneratorMain.GenerateRecipe());
                // Both sides are cast to int because the recipe's gender and the creator's gender
                // are compared only by value.
                Assert.Equal((int)GeneratorMain.LastBody.Recipe.Gender, (int)creator.CharacterGender);

                creator.CharacterName.text = "Arthur";
                creator.CreateCharacter();
                run.WaitForScene(3);
                Assert.Equal("Arthur", PlayerPrefs.GetString("Character_Name"));
                // The first hero created on a fresh server gets ID 1.
                Assert.Equal(1, PlayerPrefs.GetInt("Character_ID"));
                Assert.Equal(run.ServerHero().hash, PlayerPrefs.GetString("ServerHashCode"));
                // A new hero's stored recipe carries weapon 5 in its equipment.
                Assert.Equal(5, JsonUtility.FromJson<RecipeClass>(PlayerPrefs.GetString("Character_Recipe")).Equipment.Weapon);
                Assert.Equal("Arthur", CharactersStorage.Instance.PlayerCharParams.Name);
            }
        }

        [Fact]
        public void ShortNameShowsMessageAndSendsNothing()
        {
            using (var run = new GameRun())
            {
                var creator = Creator(run).GetComponent<CreateCharacterScript>();
                // A two-letter name is rejected before anything is sent.
                creator.CharacterName.text = "Al";
                creator.CreateCharacter();
                Assert.True(SystemMessageUpdater.Instance.Panel.activeSelf);
                Assert.Equal(TranslationEngine.Instance.Trans["System_Message_Text#2"], SystemMessageUpdater.Instance.Text.text);
                // Three seconds of running show that no scene load follows the message.
                EngineHost.RunFor(3f);
                Assert.Equal(1, Scene());
                Assert.False(PlayerPrefs.HasKey("Character_Name"));
            }
        }

        [Fact]
        public void LaterStartSignsInAndLoadsTheSceneOfTheDistance()
        {
            using (var run = new GameRun())
            {
                // With a hero already saved, loading scene 0 goes straight to the road without the
                // creator.
                run.NewHero("Arthur");
                run.Restart();
                run.Load(0);
                run.WaitForScene(3);
                Assert.Equal("Arthur", CharactersStorage.Instance.PlayerCharParams.Name);

                // Standing on the second town's distance, the next start opens the town.
                Hero().DistanceFromStart = 300;
                // The true flag pushes the save, and the wait makes sure the server copy holds 300
                // before the restart reads it.
                CharactersStorage.SaveLocalCharParameters(true);
                Assert.True(run.RunUntil(() => run.ServerHero().param.Contains("\"DistanceFromStart\":300")));
                run.Restart();
                run.Load(0);
                run.WaitForScene(2);
                Assert.Equal(300, Hero().DistanceFromStart);
            }
        }

        [Fact]
        public void UnknownHashClearsHeroAndOpensCreator()
        {
            using (var run = new GameRun())
            {
                run.NewHero();
                // The server lost its accounts.
                run.Server.Stop();
                // A new server on the same port is reachable at run.Url but knows no stored hash.
                run.Server = new GameServer.Server(new Uri(run.Url).Port);
                run.Server.Start();
                run.Restart();
                run.Load(0);
                // Both conditions are awaited so the asserts below run only after the hero's keys
                // are cleared.
                Assert.True(run.RunUntil(() => Scene() == 1 && !PlayerPrefs.HasKey("Character_Name")));
                Assert.NotNull(GeneratorMain.LastBody);
                Assert.False(PlayerPrefs.HasKey("Character_Name"));
                Assert.False(PlayerPrefs.HasKey("ServerHashCode"));
                // Global settings survive while the hero's name and hash are removed.
                Assert.True(PlayerPrefs.HasKey("SavedGlobalSettings"));
            }
        }

        [Fact]
        public void ServerDownRestoresHeroFromLocalPrefs()
        {
            using (var run = new GameRun())
            {
                run.NewHero("Arthur");
                Hero().Coins = 321;
                // An ordinary local save; with the server stopped, the next start can only find
                // 321 coins in the prefs.
                CharactersStorage.SaveLocalCharParameters();
                run.Server.Stop();
                run.Restart();
                run.Load(0);
                run.WaitForScene(3);
                Assert.Equal("Arthur", CharactersStorage.Instance.PlayerCharParams.Name);
                Assert.Equal(321, Hero().Coins);
            }
        }

        [Fact]
        public void NewerLocalSaveIsKeptOverTheServers()
        {
            using (var run = new GameRun())
            {
                run.NewHero();
                // The server got the hero when scene 3 opened; a later local save is not sent yet.
                EngineHost.RunUntil(() => false, 1.1f);
                Hero().Coins = 4321;
                CharactersStorage.SaveLocalCharParameters();
                run.Restart();
                run.Load(0);
                run.WaitForScene(3);
                Assert.Equal(4321, Hero().Coins);
                // The server still holds the starting 15 coins, yet the restarted app shows 4321,
                // so the newer local save wins.
                Assert.Equal(15, JsonUtility.FromJson<ParametersClass.Parameters>(run.ServerHero().param).Coins);
            }
        }

        [Fact]
        public void GooglePlayLinkRestoresHeroOnAnotherDevice()
        {
            using (var run = new GameRun())
            {
                StartSceneMain start = Creator(run);
                // Connecting marks GPlayAuth as 1 and locks the social button with the
                // Connected_With text.
                start.ConnectSocialByButton();
                Assert.Equal(TranslationEngine.Instance.Trans["Connected_With"], start.SocialButtonText.text);
                Assert.False(start.SocialButton.interactable);
                Assert.Equal(1, PlayerPrefs.GetInt("GPlayAuth"));
                // Waits for the Start button again before creating the linked hero.
                Assert.True(run.RunUntil(() => start.StartButton.activeSelf));
                var creator = start.GetComponent<CreateCharacterScript>();
                creator.CharacterName.text = "Linked";
                creator.CreateCharacter();
                run.WaitForScene(3);
                string hash = PlayerPrefs.GetString("ServerHashCode");

                // On a second device, connecting from the creator loads the road with the linked
                // hero and the same hash, with no hero created.
                run.NewDevice();
                start = Creator(run);
                start.ConnectSocialByButton();
                run.WaitForScene(3);
                Assert.Equal("Linked", CharactersStorage.Instance.PlayerCharParams.Name);
                Assert.Equal(hash, PlayerPrefs.GetString("ServerHashCode"));
            }
        }

        [Fact]
        public void SaveSendsAtMostOncePerSendDataSpeedOrWhenPushed()
        {
            using (var run = new GameRun())
            {
                run.NewHero();
                // The first upload, with the starting 15 coins, must arrive before the window for
                // ordinary saves is tested.
                Assert.True(run.RunUntil(() => run.ServerHero().param.Contains("\"Coins\":15")));
                Hero().Coins = 500;
                CharactersStorage.SaveLocalCharParameters();
                Assert.Contains("\"Coins\":500", PlayerPrefs.GetString("Character_Parameters"));
                // Half a second of running sends nothing, so the server keeps 15 while the prefs
                // hold 500.
                EngineHost.RunUntil(() => false, 0.5f);
                Assert.Equal(15, JsonUtility.FromJson<ParametersClass.Parameters>(run.ServerHero().param).Coins);

                Hero().Coins = 600;
                // The true flag sends at once, inside the same window.
                CharactersStorage.SaveLocalCharParameters(true);
                Assert.True(run.RunUntil(() => run.ServerHero().param.Contains("\"Coins\":600")));

                // Past the window an ordinary save is sent too.
                PlayerPrefs.SetString("DataLastSend", DateTime.UtcNow.AddSeconds(-61).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                // With DataLastSend set 61 s back, this ordinary save is sent as well.
                Hero().Coins = 700;
                CharactersStorage.SaveLocalCharParameters();
                Assert.True(run.RunUntil(() => run.ServerHero().param.Contains("\"Coins\":700")));
            }
        }
    }
}
