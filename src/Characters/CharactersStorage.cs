/*
 * Holds one copy of the player's character data that survives scene loads. On startup it reads the
 * name, account number, gender and a JSON block of parameters from the device preferences. It then
 * rebuilds the inventory lookup from whichever stored list holds items, and may write everything
 * straight back. SaveLocalCharParameters always writes the same keys. At most once per throttle
 * window, or when forced, it also posts the parameters, app version, sign-in id, server hash and
 * achievements to the server's adddata endpoint.
 */
using System;
using System.Globalization;
using Characters.Parameters;
using Server.JsonClasses;
using UnityEngine;
using UnityEngine.SceneManagement;
using AchievementsSystem.Classes;

namespace Characters
{
    public class CharactersStorage : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake. SaveLocalCharParameters is static but reads this, so it needs an
        /// instance to have woken before it is called.
        /// </summary>
        public static CharactersStorage Instance = null;
        public GameObject LocalPlayerObject;
        public ParametersClass PlayerCharParams=new ParametersClass();
        public class SendDataClass
        {
            public string Version;
            public string GPlayID="0";
            public string ServerHashCode;
            public string Character_Recipe;
            public ParametersClass.Parameters param;
            public AchievementsPrefs Achievements;
        };

        /// <summary>
        /// Keeps one instance across scene loads: a second copy destroys its own GameObject before
        /// it touches Instance. Loading waits until a character name exists in preferences, which
        /// CreateCharacterScript writes when the server confirms a new character.
        /// </summary>
        void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
            Instance = this;
            if (AppSettings.PlayerPrefsLoader.HasKey("Character_Name"))
            {
                LoadLocalCharParametes();
            }
        }

        /// <summary>
        /// Each key is read only if present, so absent keys leave the defaults of the new
        /// ParametersClass in place.
        /// </summary>
        void LoadLocalCharParametes()
        {
            if (AppSettings.PlayerPrefsLoader.HasKey("Character_Name"))
            {
                PlayerCharParams.Name = AppSettings.PlayerPrefsLoader.GetString("Character_Name");
            }
            if (AppSettings.PlayerPrefsLoader.HasKey("Character_ID"))
            {
                PlayerCharParams.AccID = AppSettings.PlayerPrefsLoader.GetInt("Character_ID");
            }
            if (AppSettings.PlayerPrefsLoader.HasKey("Character_Gender"))
            {
                // Matches the strings written by Gender.ToString() on save; any other stored text
                // leaves Gender unchanged.
                if (AppSettings.PlayerPrefsLoader.GetString("Character_Gender") == "Male")
                {
                    PlayerCharParams.Gender = ParametersClass.CharacterGenderState.Male;
                }
                if (AppSettings.PlayerPrefsLoader.GetString("Character_Gender") == "Female")
                {
                    PlayerCharParams.Gender = ParametersClass.CharacterGenderState.Female;
                }
            }
            if (AppSettings.PlayerPrefsLoader.HasKey("Character_Parameters"))
            {
                PlayerCharParams.CharParametes=JsonUtility.FromJson<ParametersClass.Parameters>(AppSettings.PlayerPrefsLoader.GetString("Character_Parameters"));
            }
            else
            {
                // With no saved parameters, health starts from stamina scaled by HealthModify: for
                // example, stamina 10 and a modifier of 5 give 50.
                PlayerCharParams.CharParametes.Health = PlayerCharParams.CharParametes.Stamina*AppSettings.SettingsGlobal.Instance.HealthModify;
            }

            // Two stored inventory shapes are handled. When only InventroryItemsList has entries,
            // each is copied into a new ServerItemClass keyed by its ID. Otherwise the
            // InvItemsList items go into the InventroryItems lookup as they are.
            if (PlayerCharParams.CharParametes.InventroryItemsList.Count > 0 && PlayerCharParams.CharParametes.InvItemsList.Count == 0)
            {
                for (int it = 0; it < PlayerCharParams.CharParametes.InventroryItemsList.Count; it++)
                {
                    ParametersClass.Parameters.ServerItemClass Item = new ParametersClass.Parameters.ServerItemClass();
                    Item.ID = PlayerCharParams.CharParametes.InventroryItemsList[it].ID;
                    Item.ItemCount = PlayerCharParams.CharParametes.InventroryItemsList[it].ItemCount;
                    PlayerCharParams.CharParametes.InventroryItems.Add(PlayerCharParams.CharParametes.InventroryItemsList[it].ID, Item);
                }
            }
            else
            {
                for (int it = 0; it < PlayerCharParams.CharParametes.InvItemsList.Count; it++)
                {
                
                    PlayerCharParams.CharParametes.InventroryItems.Add(PlayerCharParams.CharParametes.InvItemsList[it].ID, PlayerCharParams.CharParametes.InvItemsList[it]);
                }
            }
            // Writes the loaded data straight back only when the active scene's build index is
            // above 1.
            if(SceneManager.GetActiveScene().buildIndex>1)SaveLocalCharParameters();
        }
        /// <summary>
        /// Local preferences are written on every call; Push only forces the server send, whatever
        /// the time since the last one.
        /// </summary>
        public static void SaveLocalCharParameters(bool Push=false)
        {
            ParametersClass CharParams=Instance.PlayerCharParams;
            // Emptying the older list before serializing means the next load skips the conversion
            // branch and reads InvItemsList instead.
            Instance.PlayerCharParams.CharParametes.InventroryItemsList.Clear();
            AppSettings.PlayerPrefsLoader.SetString("Character_Name",CharParams.Name);
            AppSettings.PlayerPrefsLoader.SetString("Character_Gender",CharParams.Gender.ToString());
            string ParametersString = JsonUtility.ToJson(CharParams.CharParametes);
            AppSettings.PlayerPrefsLoader.SetString("DataLastSave",DateTime.UtcNow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture));
            AppSettings.PlayerPrefsLoader.SetString("Character_Parameters",ParametersString);
            //Send data on server
            DateTime NowDateTime = DateTime.UtcNow;
            // Without a DataLastSend key the span is measured from DateTime.MinValue, so the first
            // save always qualifies for a send. ParseExact throws if the stored text doesn't match
            // DefaultDateTimeStringFormat.
            DateTime LastSendDateTime = DateTime.MinValue;
            if (AppSettings.PlayerPrefsLoader.HasKey("DataLastSend")) LastSendDateTime = DateTime.ParseExact(AppSettings.PlayerPrefsLoader.GetString("DataLastSend"), AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat,CultureInfo.InvariantCulture);
            TimeSpan TimeBetweenSend = NowDateTime - LastSendDateTime;

            // Both bounds must be passed, so the wait is the larger of SendDataSpeed and 60 seconds.
            // With SendDataSpeed 30, a save 45 s after the last send stays local; with 300, it waits
            // until past 300 s.
            if ((TimeBetweenSend.TotalSeconds>AppSettings.SettingsGlobal.Instance.SendDataSpeed && TimeBetweenSend.TotalSeconds>60) || Push)
            {
                SendDataClass NewData = new SendDataClass();
                NewData.Version = Application.version;

                // GPlayID keeps its default unless the stored GPlayAuth flag equals 1.
                if (AppSettings.PlayerPrefsLoader.HasKey("GPlayAuth") && AppSettings.PlayerPrefsLoader.GetInt("GPlayAuth")==1)
                    NewData.GPlayID = UnityEngine.Social.localUser.id;
                NewData.ServerHashCode = AppSettings.PlayerPrefsLoader.GetString("ServerHashCode");
                NewData.param = CharParams.CharParametes;
                if (AppSettings.PlayerPrefsLoader.HasKey("Char_Achievements"))
                {
                    string ToParseAchievementsParams = AppSettings.PlayerPrefsLoader.GetString("Char_Achievements");
                    // An empty stored string is skipped, which leaves Achievements unset in the
                    // payload.
                    if (ToParseAchievementsParams != string.Empty)
                        NewData.Achievements = JsonUtility.FromJson<AchievementsPrefs>(AppSettings.PlayerPrefsLoader.GetString("Char_Achievements"));
                }
                Server.Request.Instance.Json("adddata", JsonUtility.ToJson(NewData));
                // The send time is stamped as soon as the request is issued. No reply is awaited here,
                // so the next throttle window starts from this moment.
                AppSettings.PlayerPrefsLoader.SetString("DataLastSend", DateTime.UtcNow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture));
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            if(!hasFocus)
            {
                SaveLocalCharParameters();
            }

        }
        void OnApplicationQuit()
        {
            SaveLocalCharParameters();
        }
    }
}
