// Test helper: a fresh engine stand-in with the Player's scenes, a clean data folder and the server
// stand-in on a free loopback port; frames are stepped by the test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Net.Http;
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
        readonly List<string> dataPaths = new List<string>();

        public GameRun(bool serverUp = true, string minVersion = null)
        {
            Restart();
            AppMetrica.Reports.Clear();
            NewDataPath();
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
        /// Loads the scene and runs one frame.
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
        /// NewHero, then the hero stands in the town at that distance (0: the first town) and
        /// scene 2 is loaded as when the hero walks in.
        /// </summary>
        public void NewHeroInTown(string name = "Hero", int distance = 0)
        {
            NewHero(name);
            Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart = distance;
            GoTo(2);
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
        /// The server's answer to "getchar" for the hash stored on this device: the hero as the
        /// server keeps it (param is its ParametersClass.Parameters JSON).
        /// </summary>
        public StartSceneMain.ResponseClass ServerHero()
        {
            string body = "{\"Version\":\"" + Application.version + "\",\"ServerHashCode\":\"" + PlayerPrefs.GetString("ServerHashCode") + "\"}";
            using (var http = new HttpClient())
            {
                string reply = http.PostAsync(Url + "getchar", new StringContent(body)).Result.Content.ReadAsStringAsync().Result;
                return JsonUtility.FromJson<StartSceneMain.ResponseClass>(reply);
            }
        }

        /// <summary>
        /// The app on another device: a fresh start with an empty data folder, the same server.
        /// </summary>
        public void NewDevice()
        {
            Restart();
            NewDataPath();
        }

        /// <summary>
        /// Ends this run as if the app were closed; the data folder stays for a later start.
        /// </summary>
        public void Restart()
        {
            EngineHost.Reset();
            GooglePlayGames.PlayGamesPlatform.StandInReset();
            // A new app start: the analytics events still queued by the last one are gone, the
            // options and the ads data are read again, and the road starts walking with no enemies.
            LocalOptions.LocalOptionsMain.LocalSettings = new LocalOptions.Classes.LocalOptionsClass();
            ADS.ADSMain.ADSData = null;
            ADS.ADSMain.FirstLaunch = true;
            TimelapseSystem.Bahaviors.EventBehaviorMain.CurrentCharacterState = TimelapseSystem.Bahaviors.EventBehaviorMain.CharacterState.Walking;
            Characters.Enemy.EnemyMain.ClearAllEnemyLists();
            ((System.Collections.IList)typeof(AppMetricaStratum.am_Stratum).GetField("Queue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            if (Url != null)
                Player.Scenes.Register(Url);
        }

        string NewDataPath()
        {
            string path = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            Application.persistentDataPath = path;
            dataPaths.Add(path);
            return path;
        }

        /// <summary>
        /// Runs body on a phone set to that culture (CultureInfo.CurrentCulture), then sets the
        /// culture back.
        /// </summary>
        public static void InCulture(string name, Action body)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(name);
            try
            {
                body();
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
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
            foreach (string path in dataPaths)
            {
                try { Directory.Delete(path, true); } catch (IOException) { }
            }
        }
    }
}
