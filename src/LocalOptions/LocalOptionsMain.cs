/*
 * Keeps one static options object for the whole program. Awake replaces it with the JSON stored
 * under "LocalOptions" when that key exists, otherwise the defaults remain. SavePrefs writes it
 * back under the same key.
 */
using UnityEngine;

namespace LocalOptions
{
    public class LocalOptionsMain : MonoBehaviour
    {
        public static Classes.LocalOptionsClass LocalSettings = new Classes.LocalOptionsClass();
        void Awake()
        {
            if (AppSettings.PlayerPrefsLoader.HasKey("LocalOptions"))
            {
                LocalSettings = JsonUtility.FromJson<Classes.LocalOptionsClass>(AppSettings.PlayerPrefsLoader.GetString("LocalOptions"));
            }
        }
        public static void SavePrefs()
        {
            AppSettings.PlayerPrefsLoader.SetString("LocalOptions", JsonUtility.ToJson(LocalSettings));
        }
    }
}
