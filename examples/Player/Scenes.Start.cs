// Scene 1: the start screen and the character creator (StartSceneMain and CreateCharacterScript on
// one object, as CreateCharacterScript looks StartSceneMain up beside itself), the generator's
// Male and Female lists, and the hero's storage that the later scenes hold.
using System.Collections.Generic;
using AppSettings;
using Characters;
using Characters.Generator;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        static partial void StartScene()
        {
            var generator = Add<GeneratorSettings>("Generator");
            generator.Settings = new List<GeneratorSettings.SettingsClass>
            {
                Looks("Male", 3, 3, 2, 5),
                Looks("Female", 3, 3, 2, 5)
            };

            var main = Add<StartSceneMain>("StartScreen");
            main.gameObject.AddComponent<CreateCharacterScript>();
            // Start waits hidden behind the loader until sign-in decides the path.
            main.StartButton = Child(main, "StartButton", false);
            main.Loading = Child(main, "Loading", true);
        }

        /// <summary>
        /// The hero's persistent storage: each scene after the start screen holds one (2, 3, 5, 6);
        /// the first survives the loads and a later copy destroys itself.
        /// </summary>
        static void Hero()
        {
            Add<CharactersStorage>("CharactersStorage");
        }

        /// <summary>
        /// PlayerPrefsLoader's list (scene 0): the hero's own prefs, which SoftClear deletes when the
        /// server no longer knows the hero; the settings copy, options, purchases, ads, sign-in and
        /// tutorial progress belong to the device and are kept.
        /// </summary>
        static List<PlayerPrefsLoader.PrefsClass> HeroPrefs()
        {
            var prefs = new List<PlayerPrefsLoader.PrefsClass>();
            foreach (string name in new[] { "Character_ID", "Character_Name", "Character_Gender", "Character_Recipe",
                "Character_Parameters", "Char_Achievements", "ServerHashCode", "DataLastSave", "DataLastSend",
                "LastEventOccured", "Arena_Info", "TmpAchivesCycle", "LeaderboardProgress", "GuildSystemInfo", "DailyRewards" })
            {
                var state = name == "Character_ID" ? PlayerPrefsLoader.PrefTypeState.Int : PlayerPrefsLoader.PrefTypeState.String;
                prefs.Add(new PlayerPrefsLoader.PrefsClass { Name = name, state = state });
            }
            return prefs;
        }

        /// <summary>
        /// One gender's lists, named as the art is: Body_Skin1.., Hair_Style1.., Armour1.., Weapon1...
        /// </summary>
        static GeneratorSettings.SettingsClass Looks(string gender, int skins, int hairs, int armour, int weapons)
        {
            var looks = new GeneratorSettings.SettingsClass { Name = gender };
            for (int i = 1; i <= skins; i++)
                looks.Skins.Add("Body_Skin" + i);
            for (int i = 1; i <= hairs; i++)
                looks.Hairs.Add("Hair_Style" + i);
            for (int i = 1; i <= armour; i++)
                looks.Armour.Add("Armour" + i);
            for (int i = 1; i <= weapons; i++)
                looks.Weapon.Add("Weapon" + i);
            return looks;
        }

        static GameObject Child(Component parent, string name, bool active)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.SetActive(active);
            return child;
        }
    }
}
