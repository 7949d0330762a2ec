// The host example's scenes: for each build index the game's components that the scene holds,
// with the Inspector values that the jobs need. Null Inspector references are wired by the
// engine stand-in.
using System;
using AppSettings;
using UnityEngine;

namespace Player
{
    public static class Scenes
    {
        public static void Register(string serverUrl)
        {
            // 0: loading. The persistent services live here and survive every later load.
            EngineHost.RegisterScene(0, () =>
            {
                var services = Add<DontDestroy>("Services").gameObject;
                services.AddComponent<Server.Request>().URL = serverUrl;
                services.AddComponent<PlayerPrefsLoader>();
                services.AddComponent<AppMetricaStratum.am_Stratum>();
                services.AddComponent<FPSCounter>();
                Add<DontDestroy>("Fader").gameObject.AddComponent<FaderMain>();
                Add<DontDestroy>("SystemMessage").gameObject.AddComponent<SystemMessage.SystemMessageUpdater>();
                Add<LoadGlobalSettings>("Loading");
            });
            // 1: start screen and character creator.
            EngineHost.RegisterScene(1, () =>
            {
            });
        }

        static T Add<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }
    }
}
