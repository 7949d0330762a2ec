// Test helper: a fresh engine stand-in with the Player's scenes, a clean data folder and the server
// stand-in on a free loopback port; frames are stepped by the test.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public sealed class GameRun : IDisposable
    {
        public GameServer.Server Server;
        public string Url;
        public string DataPath;

        public GameRun(bool serverUp = true, string minVersion = null)
        {
            EngineHost.Reset();
            GooglePlayGames.PlayGamesPlatform.StandInReset();
            AppMetrica.Reports.Clear();
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Application.persistentDataPath = DataPath;
            int port = FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            if (serverUp)
            {
                Server = new GameServer.Server(port) { MinVersion = minVersion };
                Server.Start();
            }
            Player.Scenes.Register(Url);
        }

        /// <summary>
        /// Loads the scene and steps frames until cond holds (real time, for the HTTP replies).
        /// </summary>
        public void Load(int buildIndex)
        {
            SceneManager.LoadScene(buildIndex);
            EngineHost.Frame(0.02f);
        }

        public bool RunUntil(Func<bool> cond, float seconds = 10f)
        {
            return EngineHost.RunUntil(cond, seconds);
        }

        /// <summary>
        /// A new player's first start: scene 0 loads the settings, the creator opens in scene 1, the
        /// name is typed and CreateCharacter tapped; returns once scene 3 has loaded and started.
        /// </summary>
        public void NewHero(string name = "Hero")
        {
            Load(0);
            CreateCharacterScript creator = null;
            Wait(() => (creator = UnityEngine.Object.FindObjectOfType<CreateCharacterScript>()) != null
                && UnityEngine.Object.FindObjectOfType<StartSceneMain>().StartButton.activeSelf, "the creator in scene 1");
            creator.CharacterName.text = name;
            creator.CreateCharacter();
            WaitForScene(3);
        }

        /// <summary>
        /// Loads the scene and returns once it is the active one and its Start methods have run.
        /// </summary>
        public void GoTo(int buildIndex)
        {
            SceneManager.LoadScene(buildIndex);
            WaitForScene(buildIndex);
        }

        /// <summary>
        /// Steps real-time frames until the scene is active, then one more so its Starts run.
        /// </summary>
        public void WaitForScene(int buildIndex, float seconds = 15f)
        {
            Wait(() => SceneManager.GetActiveScene().buildIndex == buildIndex, "scene " + buildIndex, seconds);
            EngineHost.Frame(0.02f);
        }

        void Wait(Func<bool> cond, string what, float seconds = 15f)
        {
            if (!RunUntil(cond, seconds))
                throw new TimeoutException("not reached within " + seconds + " s: " + what);
        }

        /// <summary>
        /// Ends this run as if the app were closed; the data folder stays for a later start.
        /// </summary>
        public void Restart()
        {
            EngineHost.Reset();
            GooglePlayGames.PlayGamesPlatform.StandInReset();
            Player.Scenes.Register(Url);
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            EngineHost.Reset();
            Server?.Stop();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
