using TimelapseSystem.Bahaviors;
using UnityEngine;

namespace TimelapseSystem
{
    /// <summary>
    /// The clock of the road and the arena fight (scenes 3 and 6): every DefaultEventOccuredDelay
    /// seconds it runs one EventBehaviorMain turn, in arena mode when the scene's GameSceneScript
    /// says IsArena. NextCity is the town the hero walks to in this scene (0: not chosen yet; on the
    /// road it starts as the first town ahead). Once the hero is sent to another scene
    /// (FaderMain.Leaving) no turn runs, so none can change the hero's state on the way out.
    /// </summary>
    public class TimelapseUpdater : MonoBehaviour
    {
        public static TimelapseUpdater Instance { set; get; }

        public int NextCity;

        private bool IsArena;

        private float Timer;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            GameSceneScript sceneScript = FindObjectOfType<GameSceneScript>();
            IsArena = sceneScript != null && sceneScript.IsArena;
            // A trip from a town heads for the first town ahead, as EventBehaviorMain's own pick
            // (the first town beyond the hero) would.
            if (!IsArena && Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
            {
                foreach (AppSettings.SettingsGlobal.CitiesClass city in AppSettings.SettingsGlobal.Instance.CitiesList)
                {
                    if (city.DistanceFromStart > Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart)
                    {
                        NextCity = city.ID;
                        break;
                    }
                }
            }
        }

        void Update()
        {
            if (FaderMain.Instance.Leaving)
            {
                return;
            }
            Timer += Time.deltaTime;
            if (Timer < AppSettings.SettingsGlobal.Instance.DefaultEventOccuredDelay)
            {
                return;
            }
            Timer = 0f;
            EventBehaviorMain.EventOccured(IsArena);
            TimelapseMain.Stamp();
        }
    }
}
