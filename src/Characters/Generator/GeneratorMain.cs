/*
 * Builds and applies character looks from a recipe. GenerateRecipe turns a body's recipe into
 * JSON. RandomGenerate fills a recipe with random skin, hair, armour and weapon numbers taken from
 * the per-gender GeneratorSettings. LoadRecipe turns the recipe into child objects under the body.
 * Every method takes an optional GeneratorUpdater and falls back to the shared LastBody, doing
 * nothing (or returning "error") when both are null. RandomGenerate only changes numbers, so
 * LoadRecipe has to run afterwards for the change to show. Each part is instantiated once per
 * resource path and cached in the body's LoadedElements, and after that it is only switched on and
 * off.
 */
using Characters.Generator.Classes;
using ResourcesLoader;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Characters.Generator
{
    public class GeneratorMain
    {
        /// <summary>
        /// Fallback body for calls that pass no GeneratorUpdater. GeneratorUpdater.Awake overwrites
        /// it, so it holds whichever updater woke last, including ones inside freshly instantiated
        /// prefabs.
        /// </summary>
        public static GeneratorUpdater LastBody = null;

        /// <summary>
        /// Returns the body's Recipe as JsonUtility JSON. It returns the literal "error" when
        /// neither the argument nor LastBody is set, so callers must check for that string rather
        /// than for null.
        /// </summary>
        public static string GenerateRecipe(GeneratorUpdater Body = null)
        {
            if (Body == null)
            {
                Body = LastBody;
            }

            if (Body == null)
            {
                return "error";
            }

            return JsonUtility.ToJson(Body.Recipe);
        }

        /// <summary>
        /// Randomizes the recipe in place without rebuilding the visuals; call LoadRecipe on the
        /// same body to see the result. Gender, and every equipment slot other than Armour and
        /// Weapon, are left unchanged.
        /// </summary>
        public static void RandomGenerate(GeneratorUpdater Body = null)
        {
            if (Body == null)
            {
                Body = LastBody;
            }

            if (Body == null)
            {
                return;
            }

            GeneratorSettings.SettingsClass GenderSettings = null;

            // Picks the settings entry whose Name equals the gender enum's name, e.g. "Female" for
            // GenderClass.Female; the first match wins.
            for (int i = 0; i < GeneratorSettings.Instance.Settings.Count; i++)
            {
                if (GeneratorSettings.Instance.Settings[i].Name == Body.Recipe.Gender.ToString())
                {
                    GenderSettings = GeneratorSettings.Instance.Settings[i];
                    break;
                }
            }

            if (GenderSettings.Skins.Count > 0)
            {
                // Skin list entries are resource names. Stripping the "Body_Skin" prefix leaves
                // the number stored in SkinType, so "Body_Skin4" becomes 4. An entry whose
                // remainder isn't an integer makes int.Parse throw.
                string Name = GenderSettings.Skins[Random.Range(0, GenderSettings.Skins.Count)];
                Name = Name.Replace("Body_Skin", string.Empty);
                Body.Recipe.SkinType = int.Parse(Name);
            }

            if (GenderSettings.Hairs.Count > 0)
            {
                // Same scheme as skins: "Hair_Style2" yields Hairs = 2, the number LoadRecipe
                // appends to its Hair_Style path.
                string Name = GenderSettings.Hairs[Random.Range(0, GenderSettings.Hairs.Count)];
                Name = Name.Replace("Hair_Style", string.Empty);
                Body.Recipe.Hairs = int.Parse(Name);
            }

            if (GenderSettings.Armour.Count > 0)
            {
                // Unity's integer Random.Range excludes the maximum, so with 3 armour entries this
                // yields 1, 2 or 3. It never yields 0, which LoadRecipe treats as no armour.
                Body.Recipe.Equipment.Armour = Random.Range(1, GenderSettings.Armour.Count + 1);
            }

            if (GenderSettings.Weapon.Count > 0)
            {
                Body.Recipe.Equipment.Weapon = Random.Range(1, GenderSettings.Weapon.Count + 1);
            }
        }

        /// <summary>
        /// Rebuilds the body's visuals. It hides every child, then builds a resource path from
        /// gender and number for the body and for each non-zero part. Each path is either
        /// instantiated under the body or its cached copy is reactivated. Parts missing from the
        /// current recipe stay hidden, so switching recipes never destroys objects.
        /// </summary>
        public static void LoadRecipe(GeneratorUpdater Body = null)
        {
            if (Body == null)
            {
                Body = LastBody;
            }

            if (Body == null)
            {
                return;
            }

            // Hiding all children first is what removes parts of the previous recipe; only the
            // parts matched below are switched back on.
            Transform GeneratorUpdaterTransform = Body.transform;
            for (int i = 0; i < GeneratorUpdaterTransform.childCount; i++)
            {
                GeneratorUpdaterTransform.GetChild(i).gameObject.SetActive(false);
            }

            // GenderClass.None is drawn as Male; any value other than Female ends up Male.
            string Gender = "Male";

            if (Body.Recipe.Gender == RecipeClass.GenderClass.None)
            {
                Gender = "Male";
            }

            if (Body.Recipe.Gender == RecipeClass.GenderClass.Female)
            {
                Gender = "Female";
            }

            // The body is always loaded, e.g. Female with SkinType 3 gives
            // "PixeledCharacters/Female/Bodies/Body_Skin3". The path string is also the cache key.
            string Path = "PixeledCharacters/" + Gender + "/Bodies/Body_Skin" + Body.Recipe.SkinType;
            if (!Body.LoadedElements.ContainsKey(Path))
            {
                // On first use of this path, the prefab is cloned and parented to the body at zero
                // local offset with the prefab's own scale. The clone is cached, and its Animator
                // is registered so AnimatorEvents drives it with the rest of the body.
                // Registration happens only on this branch, so reactivating a cached part never
                // adds its Animator twice.
                GameObject LoadingObjectSourse = Loader.Load(Path, typeof(GameObject)) as GameObject;
                GameObject LoadingObject = Object.Instantiate(LoadingObjectSourse);
                LoadingObject.transform.parent = Body.transform;
                LoadingObject.transform.localPosition = Vector3.zero;
                LoadingObject.transform.localScale = LoadingObjectSourse.transform.localScale;
                Body.LoadedElements.Add(Path, LoadingObject);
                Body.AnimatorEvents.Anim.Add(LoadingObject.GetComponent<Animator>());
            }
            else
            {
                Body.LoadedElements[Path].SetActive(true);
            }

            // Hair is shown only when no helmet is worn and a hair style is set; a helmet hides
            // the hair.
            if (Body.Recipe.Equipment.Helmet == 0 && Body.Recipe.Hairs != 0)
            {
                Path = "PixeledCharacters/" + Gender + "/Hairs/Hair_Style" + Body.Recipe.Hairs;
                if (!Body.LoadedElements.ContainsKey(Path))
                {
                    GameObject LoadingObjectSourse = Loader.Load(Path, typeof(GameObject)) as GameObject;
                    GameObject LoadingObject = Object.Instantiate(LoadingObjectSourse, LoadingObjectSourse.transform.position, LoadingObjectSourse.transform.rotation);
                    LoadingObject.transform.parent = Body.transform;
                    LoadingObject.transform.localPosition = Vector3.zero;
                    LoadingObject.transform.localScale = LoadingObjectSourse.transform.localScale;
                    Body.LoadedElements.Add(Path, LoadingObject);
                    Body.AnimatorEvents.Anim.Add(LoadingObject.GetComponent<Animator>());
                }
                else
                {
                    Body.LoadedElements[Path].SetActive(true);
                }
            }

            if (Body.Recipe.Equipment.Helmet != 0)
            {
                Path = "PixeledCharacters/" + Gender + "/Helmet/Helmet" + Body.Recipe.Equipment.Helmet;
                if (!Body.LoadedElements.ContainsKey(Path))
                {
                    GameObject LoadingObjectSourse = Loader.Load(Path, typeof(GameObject)) as GameObject;
                    GameObject LoadingObject = Object.Instantiate(LoadingObjectSourse, LoadingObjectSourse.transform.position, LoadingObjectSourse.transform.rotation);
                    LoadingObject.transform.parent = Body.transform;
                    LoadingObject.transform.localPosition = Vector3.zero;
                    LoadingObject.transform.localScale = LoadingObjectSourse.transform.localScale;
                    Body.LoadedElements.Add(Path, LoadingObject);
                    Body.AnimatorEvents.Anim.Add(LoadingObject.GetComponent<Animator>());
                }
                else
                {
                    Body.LoadedElements[Path].SetActive(true);
                }
            }

            if (Body.Recipe.Equipment.Armour != 0)
            {
                Path = "PixeledCharacters/" + Gender + "/Armour/Armour" + Body.Recipe.Equipment.Armour;
                if (!Body.LoadedElements.ContainsKey(Path))
                {
                    GameObject LoadingObjectSourse = Loader.Load(Path, typeof(GameObject)) as GameObject;
                    GameObject LoadingObject = Object.Instantiate(LoadingObjectSourse, LoadingObjectSourse.transform.position, LoadingObjectSourse.transform.rotation);
                    LoadingObject.transform.parent = Body.transform;
                    LoadingObject.transform.localPosition = Vector3.zero;
                    LoadingObject.transform.localScale = LoadingObjectSourse.transform.localScale;
                    Body.LoadedElements.Add(Path, LoadingObject);
                    Body.AnimatorEvents.Anim.Add(LoadingObject.GetComponent<Animator>());
                }
                else
                {
                    Body.LoadedElements[Path].SetActive(true);
                }
            }

            if (Body.Recipe.Equipment.Shoes != 0)
            {
                // The Shoes slot picks its prefab from the Shield folder, e.g. Shoes = 2 loads
                // ".../Shield/Shield2".
                Path = "PixeledCharacters/" + Gender + "/Shield/Shield" + Body.Recipe.Equipment.Shoes;
                if (!Body.LoadedElements.ContainsKey(Path))
                {
                    GameObject LoadingObjectSourse = Loader.Load(Path, typeof(GameObject)) as GameObject;
                    GameObject LoadingObject = Object.Instantiate(LoadingObjectSourse, LoadingObjectSourse.transform.position, LoadingObjectSourse.transform.rotation);
                    LoadingObject.transform.parent = Body.transform;
                    LoadingObject.transform.localPosition = Vector3.zero;
                    LoadingObject.transform.localScale = LoadingObjectSourse.transform.localScale;
                    Body.LoadedElements.Add(Path, LoadingObject);
                    Body.AnimatorEvents.Anim.Add(LoadingObject.GetComponent<Animator>());
                }
                else
                {
                    Body.LoadedElements[Path].SetActive(true);
                }
            }

            // Weapon is loaded last; as with the other slots, 0 means nothing is shown.
            if (Body.Recipe.Equipment.Weapon != 0)
            {
                Path = "PixeledCharacters/" + Gender + "/Weapon/Weapon" + Body.Recipe.Equipment.Weapon;
                if (!Body.LoadedElements.ContainsKey(Path))
                {
                    GameObject LoadingObjectSourse = Loader.Load(Path, typeof(GameObject)) as GameObject;
                    GameObject LoadingObject = Object.Instantiate(LoadingObjectSourse, LoadingObjectSourse.transform.position, LoadingObjectSourse.transform.rotation);
                    LoadingObject.transform.parent = Body.transform;
                    LoadingObject.transform.localPosition = Vector3.zero;
                    LoadingObject.transform.localScale = LoadingObjectSourse.transform.localScale;
                    Body.LoadedElements.Add(Path, LoadingObject);
                    Body.AnimatorEvents.Anim.Add(LoadingObject.GetComponent<Animator>());
                }
                else
                {
                    Body.LoadedElements[Path].SetActive(true);
                }
            }
        }
    }
}
