// The host example's scenes: for each build index the game's components that the scene holds,
// with the Inspector values that the game needs. Null Inspector references are wired by the
// engine stand-in. Each scene's parts are in the Scenes.*.cs files beside this one.
using System;
using AppSettings;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        public static void Register(string serverUrl)
        {
            // 0: loading. The persistent services live here and survive every later load.
            EngineHost.RegisterScene(0, () =>
            {
                var services = Add<DontDestroy>("Services").gameObject;
                services.AddComponent<Server.Request>().URL = serverUrl;
                services.AddComponent<PlayerPrefsLoader>().Prefs = HeroPrefs();
                services.AddComponent<AppMetricaStratum.am_Stratum>();
                services.AddComponent<FPSCounter>();
                ContentShop(services);
                Add<DontDestroy>("Fader").gameObject.AddComponent<FaderMain>();
                Add<DontDestroy>("SystemMessage").gameObject.AddComponent<SystemMessage.SystemMessageUpdater>();
                Add<LoadGlobalSettings>("Loading");
            });
            EngineHost.RegisterScene(1, () => StartScene());
            EngineHost.RegisterScene(2, () => { Hero(); TownCity(); TownShop(); TownAds(); TownGuilds(); TownChat(); });
            EngineHost.RegisterScene(3, () => { Hero(); RoadScene(); });
            EngineHost.RegisterScene(4, () => TowerScene());
            EngineHost.RegisterScene(5, () => { Hero(); ArenaLobbyScene(); });
            EngineHost.RegisterScene(6, () => { Hero(); ArenaFightScene(); });
        }

        static T Add<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        // Each scene part is written in its own Scenes.*.cs file.
        static partial void StartScene();
        static partial void TownCity();
        static partial void TownShop();
        static partial void TownAds();
        static partial void TownGuilds();
        static partial void TownChat();
        static partial void RoadScene();
        static partial void TowerScene();
        static partial void ArenaLobbyScene();
        static partial void ArenaFightScene();
    }
}
