/*
 * Drives the character creation screen. Gender buttons and next/previous buttons change the look.
 * A random roll either swaps gender through StartSceneMain or regenerates a random look for the
 * current gender, and each result goes into a short history that previous walks back through.
 * CreateCharacter checks the name, packs name, gender, recipe and sign-in data into a createchar
 * request, and blocks repeat presses until the reply arrives. CreateCharacterResponse then either
 * stores the returned account in preferences and fades out, or allows sending again. Each user
 * action also logs a CharacterCreator analytics event.
 */
using System;
using System.Collections.Generic;
using Audio;
using Characters.Generator;
using Characters.Generator.Classes;
using Server;
using Server.JsonClasses;
using SystemMessage;
using UnityEngine;
using UnityEngine.UI;

    public class CreateCharacterScript : MonoBehaviour
    {
        /// <summary>
        /// The values 0 and 1 matter: CharacterSpriteSelect casts a Random.Range(0, 2) roll
        /// straight to this enum and compares the enum as an int.
        /// </summary>
        public enum CharacterGenderState
        {
            Male = 0,
            Female =1
        }

        /// <summary>
        /// Shape of the createchar reply; ReturnCode 0 means the character was created, and then
        /// the other fields are saved to preferences.
        /// </summary>
        public class ReturnClass
        {
            public int ReturnCode;
            public int AccID;
            public string Character_Name;
            public string Character_Gender;
            public string Character_Recipe;
            public string hash = string.Empty;
        };

        public InputField CharacterName;
        public CharacterGenderState CharacterGender;
        public int CharacterSprite = 1;
        /// <summary>
        /// Raised while a create request is in flight and cleared only on failure, so after a
        /// success further presses do nothing.
        /// </summary>
        private bool DataSend=false;
        private StartSceneMain SceneScript;

        /// <summary>
        /// Serialized recipes of the looks shown before the current one, newest last, capped at 10
        /// entries.
        /// </summary>
        List<string>LastRecipe=new List<string>();
        /// <summary>
        /// State 0 selects male and 1 selects female; any other value changes nothing and logs an
        /// event with no attributes.
        /// </summary>
        public void MaleFemaleSelect(int state)
        {
            if (state == 0) CharacterGender = CharacterGenderState.Male;
            if (state == 1) CharacterGender = CharacterGenderState.Female;
            Dictionary<string, object> eventAttributesParams = new Dictionary<string, object>();
            if (state == 0)
                eventAttributesParams.Add("SelectGender", "Male");
            if (state == 1)
                eventAttributesParams.Add("SelectGender", "Female");
            AppMetricaStratum.am_Stratum.Event("CharacterCreator", eventAttributesParams);
        }
        public void CharacterSpriteSelect(int state)
        {
            // Next: the current look is pushed onto the history first. Random.Range(0, 2) returns
            // 0 or 1, so about half the rolls differ from the current gender and swap the model
            // via SetCharacter. The other half regenerate a random look for the same gender.
            if (state == 1)
            {//next
                LastRecipe.Add(GeneratorMain.GenerateRecipe());
                int RNDInt = UnityEngine.Random.Range(0, 2);
                if ((int) CharacterGender != RNDInt)
                {
                    CharacterGender = (CharacterGenderState)RNDInt;
                    // StartSceneMain is fetched from this GameObject the first time it is needed
                    // and then cached.
                    if (SceneScript == null) SceneScript = GetComponent<StartSceneMain>();
                    if (CharacterGender == CharacterGenderState.Male) SceneScript.SetCharacter("Male");
                    if (CharacterGender == CharacterGenderState.Female) SceneScript.SetCharacter("Female");
                }
                else
                {
                    GeneratorMain.RandomGenerate();
                    GeneratorMain.LoadRecipe();
                }
            }
            else
            {
                // Previous: restores the newest stored recipe and takes the gender from it, so
                // later rolls compare against the right value. It then reloads that recipe and
                // drops it from the history.
                if (LastRecipe.Count > 0)
                {
                    GeneratorMain.LastBody.Recipe = JsonUtility.FromJson<RecipeClass>(LastRecipe[LastRecipe.Count - 1]);
                    if (GeneratorMain.LastBody.Recipe.Gender ==RecipeClass.GenderClass.Male) CharacterGender = CharacterGenderState.Male;
                    if (GeneratorMain.LastBody.Recipe.Gender == RecipeClass.GenderClass.Female) CharacterGender = CharacterGenderState.Female;
                    GeneratorMain.LoadRecipe();
                    LastRecipe.RemoveAt(LastRecipe.Count - 1);
                }
                else
                {
                    // With an empty history, previous behaves exactly like next.
                    LastRecipe.Add(GeneratorMain.GenerateRecipe());
                    int RNDInt = UnityEngine.Random.Range(0, 2);
                    if ((int) CharacterGender != RNDInt)
                    {
                        CharacterGender = (CharacterGenderState)RNDInt;
                        if (SceneScript == null) SceneScript = GetComponent<StartSceneMain>();
                        if (CharacterGender == CharacterGenderState.Male) SceneScript.SetCharacter("Male");
                        if (CharacterGender == CharacterGenderState.Female) SceneScript.SetCharacter("Female");
                    }
                    else
                    {
                        GeneratorMain.RandomGenerate();
                        GeneratorMain.LoadRecipe();
                    }
                }
            }
            // Keeps at most 10 entries by dropping the oldest; only one is added per call, so a
            // single removal is enough.
            if (LastRecipe.Count>10)
            {
                LastRecipe.RemoveAt(0);
            }
            Dictionary<string, object> eventAttributesParams = new Dictionary<string, object>();
            if (state == 1)
                eventAttributesParams.Add("ChangeSprite", "Next");
            if (state != 1)
                eventAttributesParams.Add("ChangeSprite", "Previous");
            AppMetricaStratum.am_Stratum.Event("CharacterCreator", eventAttributesParams);
        }
        public void CreateCharacter()
        {
            // Ignores presses while a request is pending or after a successful creation.
            if (DataSend) return;
            // Names under three characters, such as "Al", are rejected with a message and no
            // request is sent.
            if (CharacterName.text.Length < 3)
            {
                Dictionary<string, object> eventAttributesParams = new Dictionary<string, object>();
                eventAttributesParams.Add("StartButton", "NameTooShort");
                AppMetricaStratum.am_Stratum.Event("CharacterCreator", eventAttributesParams);
                SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#2"]);
                return;
            }
            CreatCharacterClass CreateData = new CreatCharacterClass();
            // Sign-in data is attached only when the local user is authenticated and its id is not
            // "1000".
            if (Social.localUser.authenticated && Social.localUser.id != "1000")
            {
                CreateData.GPlayConnect = true;
                CreateData.GPlayID = Social.localUser.id;
            }
            CreateData.Version = Application.version;
            CreateData.Character_Name = CharacterName.text;
            CreateData.Character_Gender = CharacterGender.ToString();
            // The current look is parsed into a RecipeClass so the weapon slot can be overwritten
            // before it is serialized again into the request.
            RecipeClass Recipe = JsonUtility.FromJson<RecipeClass>(GeneratorMain.GenerateRecipe());
            Recipe.Equipment.Weapon = 5;
            CreateData.Character_Recipe = JsonUtility.ToJson(Recipe);
            string PackedData = JsonUtility.ToJson(CreateData);
            // The flag is raised before sending, so a second press during the request is ignored.
            DataSend = true;
            Request.Instance.Json("createchar", PackedData, CreateCharacterResponse);
            Dictionary<string, object> eventAttributesParams2 = new Dictionary<string, object>();
            eventAttributesParams2.Add("StartButton", "StartGame");
            AppMetricaStratum.am_Stratum.Event("CharacterCreator", eventAttributesParams2);
        }
        public void CreateCharacterResponse(string s)
        {
            // A literal "error" reply re-enables the button without parsing anything.
            if (s == "error")
            {
                DataSend = false;
                return;
            }
            ReturnClass Back = JsonUtility.FromJson<ReturnClass>(s);
            // On success these are the keys CharactersStorage reads on startup, and the hash is
            // what its server sync sends as ServerHashCode.
            if (Back.ReturnCode == 0)
            {
                AppSettings.PlayerPrefsLoader.SetInt("Character_ID", Back.AccID);
                AppSettings.PlayerPrefsLoader.SetString("Character_Name", Back.Character_Name);
                AppSettings.PlayerPrefsLoader.SetString("Character_Gender", Back.Character_Gender);
                AppSettings.PlayerPrefsLoader.SetString("Character_Recipe", Back.Character_Recipe);

                AppSettings.PlayerPrefsLoader.SetString("ServerHashCode", Back.hash);

                FaderMain.Instance.StartFaderIn(3);
            }
            else
            {
                // A non-zero code only re-enables the button and logs the code; no message is
                // shown to the player.
                DataSend = false;
                Debug.Log("CreateCharacter Return Code "+Back.ReturnCode);
            }
        }
        /// <summary>
        /// Plays the named UI sound through AudioMain.
        /// </summary>
        public void UIAudio(string Sound)
        {
            AudioMain.PlayUISound(Sound);
        }
        /// <summary>
        /// Logs an analytics event when the player uses the name field.
        /// </summary>
        public void ChangeNameYMEvent()
        {
            Dictionary<string, object> eventAttributesParams = new Dictionary<string, object>();
            eventAttributesParams.Add("NameField", "EnterName");
            AppMetricaStratum.am_Stratum.Event("CharacterCreator", eventAttributesParams);
        }
    }
