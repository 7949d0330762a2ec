/*
 * Loads the game's global settings and wraps PlayerPrefs storage. LoadGlobalSettings asks the
 * server for settings, sending the app version and client type. Its callback then uses the reply,
 * a locally saved copy or a system message, and queues LoadingScreen analytics for each outcome.
 * After a settings object becomes SettingsGlobal.Instance, SettingsBehavior builds the lookup
 * dictionaries from the loaded lists and then initialises the ad system. PlayerPrefsLoader passes
 * reads and writes through to PlayerPrefs and, in the editor, mirrors written keys in an inspector
 * list.
 */
using System;
using System.Collections.Generic;
using Characters.Parameters;
using UnityEngine;

namespace AppSettings
{
    /// <summary>
    /// Scene component that starts the settings download; ServerResponse receives the reply as a
    /// string.
    /// </summary>
    public class LoadGlobalSettings : MonoBehaviour
    {
        public SettingsGlobal GlobalSettings;

        /// <summary>
        /// Queues the "Start" analytics event, then sends the request; the reply arrives later in
        /// ServerResponse.
        /// </summary>
        void Start()
        {
            var tempdic = new Dictionary<string, object>();
            tempdic.Add("LoadData", "Start");
            AppMetricaStratum.am_Stratum.Event("LoadingScreen", tempdic);
            var req = new RequestClass();
            req.Version = Application.version;
            // Android sends 0 and iPhone sends 1; on any other platform ClientType keeps its
            // default of 0.
            if (Application.platform == RuntimePlatform.Android)
                req.ClientType = 0;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                req.ClientType = 1;

            Server.Request.Instance.Json("settings", JsonUtility.ToJson(req), ServerResponse);
        }

        /// <summary>
        /// Serialized with JsonUtility as the request body, so only these public fields are sent.
        /// </summary>
        public class RequestClass
        {
            public string Version;
            public int ClientType;
        }

        /// <summary>
        /// Handles three kinds of reply: the literal "error", the literal "version", or anything
        /// else, which is read as settings JSON. Only the local-copy and remote branches set
        /// SettingsGlobal.Instance, run SettingsBehavior and start the fader; the other paths show
        /// a system message instead. The "End" event is queued after every branch.
        /// </summary>
        public void ServerResponse(string s)
        {
            Dictionary<string, object> tempdic;

            if (s == "error")
            {
                // Falls back to the last settings JSON stored by a successful remote load.
                if (PlayerPrefsLoader.HasKey("SavedGlobalSettings"))
                {
                    Debug.Log("Load Settings Local");
                    var savedobj = JsonUtility.FromJson<SettingsGlobal>(PlayerPrefsLoader.GetString("SavedGlobalSettings"));
                    SettingsGlobal.Instance = savedobj;
                    GlobalSettings = savedobj;
                    SettingsBehavior();
                    FaderMain.Instance.StartFaderIn(1, 2f);

                    tempdic = new Dictionary<string, object>();
                    tempdic.Add("LoadData", "Local");
                    AppMetricaStratum.am_Stratum.Event("LoadingScreen", tempdic);
                }
                else
                {
                    tempdic = new Dictionary<string, object>();
                    tempdic.Add("LoadData", "Error");
                    AppMetricaStratum.am_Stratum.Event("LoadingScreen", tempdic);
                    SystemMessage.SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#3"], null);
                }
            }
            else if (s == "version")
            {
                // The "version" reply shows its own message and loads no settings.
                tempdic = new Dictionary<string, object>();
                tempdic.Add("LoadData", "OldVersion");
                AppMetricaStratum.am_Stratum.Event("LoadingScreen", tempdic);
                SystemMessage.SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#12"], null);
            }
            else
            {
                Debug.Log("Settings Loaded");
                // JsonUtility does not read Dictionary fields, so the lookups are filled from the
                // lists by SettingsBehavior next.
                SettingsGlobal savedobj = JsonUtility.FromJson<SettingsGlobal>(s);
                SettingsGlobal.Instance = savedobj;
                GlobalSettings = savedobj;
                SettingsBehavior();
                // The raw JSON is saved once it has been read, so the next offline start can use
                // this same data and a broken reply keeps the last good copy.
                PlayerPrefsLoader.SetString("SavedGlobalSettings", s);
                FaderMain.Instance.StartFaderIn(1, 2f);

                tempdic = new Dictionary<string, object>();
                tempdic.Add("LoadData", "Remote");
                AppMetricaStratum.am_Stratum.Event("LoadingScreen", tempdic);
            }

            tempdic = new Dictionary<string, object>();
            tempdic.Add("LoadData", "End");
            AppMetricaStratum.am_Stratum.Event("LoadingScreen", tempdic);
        }

        /// <summary>
        /// Must run once for each freshly loaded SettingsGlobal.Instance. It appends to
        /// CurrentVersion and uses Dictionary.Add, which throws on a key already present. Two list
        /// entries with the same ID therefore stop the whole step, including ADSInit.Init at the
        /// end.
        /// </summary>
        void SettingsBehavior()
        {
            // Application.version needs at least three dot-separated integers; "1.4.2" adds 1, 4
            // and 2, while a shorter or non-numeric version throws.
            var TempVer = Application.version.Split(new char[]{'.'});
            SettingsGlobal.Instance.CurrentVersion.Add(int.Parse(TempVer[0]));
            SettingsGlobal.Instance.CurrentVersion.Add(int.Parse(TempVer[1]));
            SettingsGlobal.Instance.CurrentVersion.Add(int.Parse(TempVer[2]));
            Application.targetFrameRate = SettingsGlobal.Instance.TargetFrameRate;
            for (int i = 0; i < SettingsGlobal.Instance.EnemyList.Count; i++)
            {
                SettingsGlobal.Instance.EnemyDictionary.Add(SettingsGlobal.Instance.EnemyList[i].ID, SettingsGlobal.Instance.EnemyList[i]);
            }
            for (int j = 0; j < SettingsGlobal.Instance.CitiesList.Count; j++)
            {
                SettingsGlobal.Instance.CitiesDictionary.Add(SettingsGlobal.Instance.CitiesList[j].ID, SettingsGlobal.Instance.CitiesList[j]);
                // Each city also gets its own shop lookup, keyed by item ID.
                for (int k = 0; k < SettingsGlobal.Instance.CitiesList[j].ItemsInShopList.Count; k++)
                {
                    SettingsGlobal.Instance.CitiesList[j].ItemsInShopDictinary.Add(SettingsGlobal.Instance.CitiesList[j].ItemsInShopList[k].ID, SettingsGlobal.Instance.CitiesList[j].ItemsInShopList[k]);
                }
            }
            for (int i = 0; i < SettingsGlobal.Instance.ItemsList.Count; i++)
            {
                SettingsGlobal.Instance.ItemsDictionary.Add(SettingsGlobal.Instance.ItemsList[i].ID, SettingsGlobal.Instance.ItemsList[i]);
            }
            for (int k = 0; k < SettingsGlobal.Instance.TowerFloors.Count; k++)
            {
                SettingsGlobal.Instance.TowerFloorsDictionary.Add(SettingsGlobal.Instance.TowerFloors[k].ID, SettingsGlobal.Instance.TowerFloors[k]);
            }
            // Achievements are grouped by type, then by value. Unlike the other lookups, a
            // repeated type/value pair is skipped here, so the first GPlayID listed wins.
            for (int o = 0; o < SettingsGlobal.Instance.GPlayAchivements.Count; o++)
            {
                if (!SettingsGlobal.Instance.GPlayAchivementsDictionary.ContainsKey(SettingsGlobal.Instance.GPlayAchivements[o].Type))
                {
                    SettingsGlobal.Instance.GPlayAchivementsDictionary.Add(SettingsGlobal.Instance.GPlayAchivements[o].Type, new Dictionary<int, string>());
                }
                if (!SettingsGlobal.Instance.GPlayAchivementsDictionary[SettingsGlobal.Instance.GPlayAchivements[o].Type].ContainsKey(SettingsGlobal.Instance.GPlayAchivements[o].Value))
                {
                    SettingsGlobal.Instance.GPlayAchivementsDictionary[SettingsGlobal.Instance.GPlayAchivements[o].Type].Add(SettingsGlobal.Instance.GPlayAchivements[o].Value, SettingsGlobal.Instance.GPlayAchivements[o].GPlayID);
                }
            }

            // The ad system is initialised only after every lookup exists, and only on the two
            // paths that load settings.
            ADS.ADSInit.Init();
        }
    }

    /// <summary>
    /// Static wrapper over PlayerPrefs; Prefs mirrors known keys so they can be viewed and cleared
    /// from the inspector.
    /// </summary>
    public class PlayerPrefsLoader : MonoBehaviour
    {
        /// <summary>
        /// Each entry's Value is text: numbers are stored with ToString, and strings as they are.
        /// </summary>
        public List<PrefsClass> Prefs = new List<PrefsClass>();
        public bool CheckPrefsRealtime;
        /// <summary>
        /// Seconds until the next refresh while CheckPrefsRealtime is on.
        /// </summary>
        private float _CheckTimer = 3;
        public bool HardClearOnStart;
        public bool SoftClearOnStart;

        /// <summary>
        /// Sets the static Instance, then copies the stored value of each listed key that exists
        /// into its entry, using the getter that matches the entry's type. Entries whose key is
        /// absent keep their old Value.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            for (int i = 0; i < Prefs.Count; i++)
            {
                if (PlayerPrefs.HasKey(Prefs[i].Name))
                {
                    if (Prefs[i].state == PlayerPrefsLoader.PrefTypeState.Float)
                        Prefs[i].Value = PlayerPrefs.GetFloat(Prefs[i].Name).ToString();
                    else if (Prefs[i].state == PlayerPrefsLoader.PrefTypeState.Int)
                        Prefs[i].Value = PlayerPrefs.GetInt(Prefs[i].Name).ToString();
                    else if (Prefs[i].state == PlayerPrefsLoader.PrefTypeState.String)
                        Prefs[i].Value = PlayerPrefs.GetString(Prefs[i].Name);
                }

            }
        }

        public static PlayerPrefsLoader Instance { get; set; }

        private void Update()
        {
            // With CheckPrefsRealtime on, the mirror is refreshed every 3 seconds by running Awake
            // again.
            if (CheckPrefsRealtime)
            {
                _CheckTimer -= Time.deltaTime;
                if (_CheckTimer <= 0)
                {
                    Awake();
                    _CheckTimer = 3f;
                }
            }
        }

        [System.Serializable]
        public class PrefsClass
        {
            public PrefTypeState state;
            public string Name = string.Empty;
            public string Value = string.Empty;
            /// <summary>
            /// SoftClear deletes only entries with this flag set.
            /// </summary>
            public bool CanClear = true;
        }

        public enum PrefTypeState
        {
            Float,
            Int,
            String
        }

        /// <summary>
        /// Writes to PlayerPrefs on every platform. Only in the editor does it also update the
        /// matching mirror entry or add a new one, which needs Instance to have been set by Awake
        /// first.
        /// </summary>
        public static void SetFloat(string name, float value)
        {
            PlayerPrefs.SetFloat(name, value);
            if (Application.isEditor)
            {
                bool added = false;
                for (int i = 0; i < Instance.Prefs.Count; i++)
                {
                    if (Instance.Prefs[i].Name == name)
                    {
                        Instance.Prefs[i].state = PlayerPrefsLoader.PrefTypeState.Float;
                        Instance.Prefs[i].Value = value.ToString();
                        added = true;
                        break;
                    }
                }
                if (!added)
                {
                    var tempClass = new PlayerPrefsLoader.PrefsClass();
                    tempClass.Name = name;
                    tempClass.Value = value.ToString();
                    tempClass.state = PlayerPrefsLoader.PrefTypeState.Float;
                    Instance.Prefs.Add(tempClass);
                }
            }
        }

        /// <summary>
        /// Works like SetFloat for ints; a matching entry is retyped to Int even if it was listed
        /// under another type.
        /// </summary>
        public static void SetInt(string name, int value)
        {
            PlayerPrefs.SetInt(name, value);
            if (Application.isEditor)
            {
                bool added = false;
                for (int i = 0; i < Instance.Prefs.Count; i++)
                {
                    if (Instance.Prefs[i].Name == name)
                    {
                        Instance.Prefs[i].state = PlayerPrefsLoader.PrefTypeState.Int;
                        Instance.Prefs[i].Value = value.ToString();
                        added = true;
                        break;
                    }
                }
                if (!added)
                {
                    var tempClass = new PlayerPrefsLoader.PrefsClass();
                    tempClass.Name = name;
                    tempClass.Value = value.ToString();
                    tempClass.state = PlayerPrefsLoader.PrefTypeState.Int;
                    Instance.Prefs.Add(tempClass);
                }
            }
        }

        /// <summary>
        /// Works like SetFloat for strings; the value is mirrored exactly as given.
        /// </summary>
        public static void SetString(string name, string value)
        {
            PlayerPrefs.SetString(name, value);
            if (Application.isEditor)
            {
                bool added = false;
                for (int i = 0; i < Instance.Prefs.Count; i++)
                {
                    if (Instance.Prefs[i].Name == name)
                    {
                        Instance.Prefs[i].state = PlayerPrefsLoader.PrefTypeState.String;
                        Instance.Prefs[i].Value = value;
                        added = true;
                        break;
                    }
                }
                if (!added)
                {
                    var tempClass = new PlayerPrefsLoader.PrefsClass();
                    tempClass.Name = name;
                    tempClass.Value = value;
                    tempClass.state = PlayerPrefsLoader.PrefTypeState.String;
                    Instance.Prefs.Add(tempClass);
                }
            }
        }

        /// <summary>
        /// Reads go straight to PlayerPrefs and never consult the mirror list, so a missing key
        /// returns PlayerPrefs' default.
        /// </summary>
        public static float GetFloat(string name)
        {
            return PlayerPrefs.GetFloat(name);
        }

        public static int GetInt(string name)
        {
            return PlayerPrefs.GetInt(name);
        }

        public static string GetString(string name)
        {
            return PlayerPrefs.GetString(name);
        }

        public static bool HasKey(string s)
        {
            return PlayerPrefs.HasKey(s);
        }

        /// <summary>
        /// Deletes only the keys listed in Prefs with CanClear set, and blanks their mirrored Value
        /// to null; stored keys missing from the list survive.
        /// </summary>
        public static void SoftClear()
        {
            for (int i = 0; i < PlayerPrefsLoader.Instance.Prefs.Count; i++)
            {
                if (PlayerPrefsLoader.Instance.Prefs[i].CanClear)
                {
                    PlayerPrefs.DeleteKey(PlayerPrefsLoader.Instance.Prefs[i].Name);
                    PlayerPrefsLoader.Instance.Prefs[i].Value = null;
                }
            }
        }

        /// <summary>
        /// Removes every PlayerPrefs key, including the saved settings copy, but leaves the mirror
        /// list unchanged.
        /// </summary>
        public static void HardClear()
        {
            PlayerPrefs.DeleteAll();
        }
    }

    /// <summary>
    /// Serializable settings container; SettingsBehavior completes it by building each Dictionary
    /// lookup from its matching list.
    /// </summary>
    [System.Serializable]
    public class SettingsGlobal
    {
        /// <summary>
        /// Set by LoadGlobalSettings.ServerResponse; stays null until a settings load succeeds.
        /// </summary>
        public static SettingsGlobal Instance  { get; set; }

        // System
        public bool ClearPrefsBeforeStart;


        /// <summary>
        /// The running app's version numbers, three parts appended by SettingsBehavior.
        /// </summary>
        public List<int> CurrentVersion = new List<int>();

        // Ads

        [System.Serializable]
        public class AdsAndSalesClass
        {
            public string AdMob;
            public string AdMobRewVid;
            public string AdMobInter;
            public string AppStoreID = "1587554";
            public string GPlayID = "1587553";
        }

        public AdsAndSalesClass AdsAndSales = new AdsAndSalesClass();
        public int TargetFrameRate = 30;

        // String    
        public string DefaultDateTimeStringFormat = "yyyy-MM-dd HH:mm:ss";
        public string ShowTimeStringFormat = "HH:mm";

        // General
        public float TerrainMovementSpeed = 0.1f;
        public int MovementSpeed = 100;
        public int ShowReview = 10;
        public float DefaultEventOccuredDelay = 5f;
        public int TextOccuredChance = 20;

        public int HealthModify = 5;
        public int StrengthModify = 10;
        public int ParamIncreaseModify = 1;

        public int AdsChance = 3;
        /// <summary>
        /// Rewarded-ad quota that ADSUIUpdater refills after each one-hour cycle; AdBonus is the
        /// percentage shown on its bonus labels.
        /// </summary>
        public int AdsRewardedLimit = 24;
        public int AdBonus = 5;

        /// <summary>
        /// Ticket-ad quota that ArenaMain.ShowTicketsAds restores after 15 minutes.
        /// </summary>
        public int AdsArenaTicketsLimit = 1;

        public int ElementDamageModify = 1;

        public float MageRestoreModify = 0.01f;
        public float MagicForHit = 0.05f;

        public int ChanceToMeetEnemy = 25;

        [System.Serializable]
        public class EnemyListClass
        {
            public int ID;
            public string EnemyPrefab;
            public int ChanceToMeet = 50;
            public int AchivementModify = 10;
            public ParametersClass Parameters = new ParametersClass();
        }

        public List<EnemyListClass> EnemyList = new List<EnemyListClass>();
        /// <summary>
        /// Not read from JSON; SettingsBehavior fills it from EnemyList by ID, so those IDs must be
        /// unique.
        /// </summary>
        public Dictionary<int, EnemyListClass> EnemyDictionary = new Dictionary<int, EnemyListClass>();

        // Cities / Map
        [System.Serializable]
        public class CitiesClass
        {
            public int ID;
            public int DistanceFromStart;
            public string Localise_Name = string.Empty;
            public int TerrainType = 1;
            public string BackgroundImage = "Image1";
            public List<int> EnemiesInArea = new List<int>();
            public int IsAvailable = 1;

            [System.Serializable]
            public class ItemsInShopClass
            {
                public int ID;
                public int Cost = 1;
            }
            public List<ItemsInShopClass> ItemsInShopList = new List<ItemsInShopClass>();
            /// <summary>
            /// Built from ItemsInShopList in SettingsBehavior, keyed by item ID.
            /// </summary>
            public Dictionary<int, ItemsInShopClass> ItemsInShopDictinary = new Dictionary<int, ItemsInShopClass>();
        }
        public List<CitiesClass> CitiesList = new List<CitiesClass>();
        /// <summary>
        /// Built from CitiesList by ID in SettingsBehavior.
        /// </summary>
        public Dictionary<int, CitiesClass> CitiesDictionary = new Dictionary<int, CitiesClass>();

        // Bag / Items
        public List<InventorySystem.Classes.ItemClass> ItemsList = new List<InventorySystem.Classes.ItemClass>();
        /// <summary>
        /// Built from ItemsList by ID in SettingsBehavior.
        /// </summary>
        public Dictionary<int, InventorySystem.Classes.ItemClass> ItemsDictionary = new Dictionary<int, InventorySystem.Classes.ItemClass>();

        public List<TowerSystem.Classes.TowerFloorsClass> TowerFloors = new List<TowerSystem.Classes.TowerFloorsClass>();
        /// <summary>
        /// Built from TowerFloors by ID in SettingsBehavior.
        /// </summary>
        public Dictionary<int, TowerSystem.Classes.TowerFloorsClass> TowerFloorsDictionary = new Dictionary<int, TowerSystem.Classes.TowerFloorsClass>();

        [System.Serializable]
        public class GPlayAchivementClass
        {
            public AchievementsSystem.Classes.AchievementsPrefs.AcivementType Type;
            public int Value;
            public string GPlayID;
        }

        public List<GPlayAchivementClass> GPlayAchivements = new List<GPlayAchivementClass>();
        /// <summary>
        /// Maps achievement type, then value, to a GPlayID; built from GPlayAchivements, keeping
        /// the first entry when a pair repeats.
        /// </summary>
        public Dictionary<AchievementsSystem.Classes.AchievementsPrefs.AcivementType, Dictionary<int, string>>
            GPlayAchivementsDictionary =
                new Dictionary<AchievementsSystem.Classes.AchievementsPrefs.AcivementType, Dictionary<int, string>>();
        public bool isAchievements = true;

        public int SendDataSpeed = 60;
        /// <summary>
        /// dAdReward, dAdCountPD and dAdCountPH feed the description choice in
        /// ADSUIUpdater.OpenADSMenu, together with the bonus counters in the ad data.
        /// </summary>
        public int dAdReward = 0;
        public int dAdCountPD = 24;
        public int dAdCountPH = 5;
        public int FlCMod = 2;
    }
}
