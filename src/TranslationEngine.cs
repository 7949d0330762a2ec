using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts in one language, read on first use from Resources "Translations/&lt;language&gt;",
/// a text file of key=text lines (blank lines and lines starting with "//" are skipped, "\n" in a
/// text is a line break). The language also names the chat channel.
/// </summary>
public class TranslationEngine
{
    static TranslationEngine _Instance;

    public static TranslationEngine Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new TranslationEngine("en");
            }
            return _Instance;
        }
    }

    public string Language { get; private set; }

    /// <summary>
    /// Text by key; a key missing from the file throws KeyNotFoundException.
    /// </summary>
    public Dictionary<string, string> Trans = new Dictionary<string, string>();

    public TranslationEngine(string language)
    {
        Language = language;
        TextAsset file = ResourcesLoader.Loader.Load("Translations/" + language, typeof(TextAsset)) as TextAsset;
        if (file == null)
        {
            Debug.Log("Translations/" + language + " not found");
            return;
        }
        string[] lines = file.text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].TrimEnd('\r');
            int split = line.IndexOf('=');
            if (split <= 0 || line.StartsWith("//"))
            {
                continue;
            }
            Trans[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim().Replace("\\n", "\n");
        }
    }
}
