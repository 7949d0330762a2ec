using AppSettings;
using SystemMessage;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Scene 0: LoadGlobalSettings against the server stand-in.
    /// </summary>
    public class LoadingTests
    {
        static string Message()
        {
            return SystemMessageUpdater.Instance.Panel.activeSelf ? SystemMessageUpdater.Instance.Text.text : null;
        }

        [Fact]
        public void SettingsFromServerAreSavedAndSceneOneLoads()
        {
            using (var run = new GameRun())
            {
                run.Load(0);
                Assert.True(run.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1));
                // Settings from the server fill the item and city tables and are saved under
                // SavedGlobalSettings.
                Assert.True(SettingsGlobal.Instance.ItemsDictionary.ContainsKey(11));
                Assert.True(SettingsGlobal.Instance.CitiesDictionary.Count > 0);
                Assert.True(PlayerPrefsLoader.HasKey("SavedGlobalSettings"));
                // am_Stratum hands its queued events to AppMetrica one a second.
                Assert.True(run.RunUntil(() => AppMetrica.Reports.Exists(r => r.Json.Contains("Remote")), 15f));
                // A number among the attributes is sent as its text, and the pairs after it too.
                AppMetricaStratum.am_Stratum.Event("Count", new System.Collections.Generic.Dictionary<string, object> { { "Value", 2.5 }, { "Name", "x" } });
                Assert.True(run.RunUntil(() => AppMetrica.Reports.Exists(r => r.Name == "Count" && r.Json.Contains("\"x\"")), 15f));
                Assert.Contains(AppMetrica.Reports, r => r.Name == "Count" && r.Json.Contains("\"2.5\""));
            }
        }

        [Fact]
        public void ServerDownUsesSavedCopy()
        {
            using (var run = new GameRun())
            {
                run.Load(0);
                Assert.True(run.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1));
                run.Server.Stop();
                // Restart keeps the data folder, so the second start finds the copy the first one
                // saved while the server was up.
                run.Restart();
                run.Load(0);
                Assert.True(run.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1));
                Assert.True(SettingsGlobal.Instance.ItemsDictionary.ContainsKey(11));
            }
        }

        [Fact]
        public void ServerDownWithoutSavedCopyShowsMessage()
        {
            using (var run = new GameRun(serverUp: false))
            {
                run.Load(0);
                Assert.True(run.RunUntil(() => Message() != null));
                Assert.Equal(TranslationEngine.Instance.Trans["System_Message_Text#3"], Message());
                // Three more seconds with the message up still leave the client in scene 0.
                EngineHost.RunFor(3f);
                Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            }
        }

        [Fact]
        public void OldClientShowsVersionMessage()
        {
            // The server asks for at least 99.0.0, and the client shows version message #12
            // instead of going on.
            using (var run = new GameRun(minVersion: "99.0.0"))
            {
                run.Load(0);
                Assert.True(run.RunUntil(() => Message() != null));
                Assert.Equal(TranslationEngine.Instance.Trans["System_Message_Text#12"], Message());
            }
        }
    }
}
