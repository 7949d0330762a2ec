// Scene 2's core: the town (CitySceneScript) with its tutorial, achievements and timed goals, daily
// reward, options button, bonuses tip, audio and the event pop-up. The shop, ads, guilds and chat
// of the town are in their own Scenes.Town*.cs parts.
using System.Collections.Generic;
using AchievementsSystem.UI;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        static partial void TownCity()
        {
            // LocalOptionsMain loads the saved settings before AudioController reads them.
            Add<LocalOptions.LocalOptionsMain>("LocalOptions");
            SoundSources();
            // The lists start before CitySceneScript fills them with the city and the timed goals.
            var achievements = Add<AchievementsUpdater>("Achievements");
            achievements.ItemPrefab = Template<AchievementsItem>(achievements.transform, "AchievementsItem");
            var goals = Add<AchievementsGoalsTimers>("GoalsTimers");
            goals.Prefab = Template<GoalsTimersItem>(goals.transform, "GoalsTimersItem");
            Add<TutorialSystem.TutorialSystemUpdater>("Tutorial");
            Add<CitySceneScript>("City");

            // Mana for days 1 to 7 of the streak.
            Add<DailyRewards.UI.DailyRewardsUpdater>("DailyReward").RewardsForDays = new List<int> { 1, 1, 2, 2, 3, 3, 5 };
            Add<UI.Options.OptionsButton>("OptionsButton");
            Add<BonusesTipUpdater>("BonusesTip");
            Add<UI.EventMessage.EventMessageMain>("EventMessage");
        }

        /// <summary>
        /// The scene's AudioController: its music source holds the scene's track (blank art) and
        /// plays on awake; the UI and sound sources, left to the Inspector wiring, have no clip.
        /// </summary>
        static void SoundSources()
        {
            var audio = Add<Audio.AudioController>("Audio");
            audio.MusicSource = Child(audio, "MusicSource", true).AddComponent<AudioSource>();
            audio.MusicSource.clip = new AudioClip();
        }

        /// <summary>
        /// A list row's template: an inactive child that the list clones.
        /// </summary>
        static T Template<T>(Transform parent, string name) where T : Component
        {
            var template = new GameObject(name);
            template.transform.parent = parent;
            template.SetActive(false);
            return template.AddComponent<T>();
        }
    }
}
