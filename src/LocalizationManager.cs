using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's texts by key, from data/localization.json; a missing key shows the key itself.
/// </summary>
public class LocalizationManager
{
    private static LocalizationManager instance = new LocalizationManager();
    public static LocalizationManager Instance { get { return instance; } }

    private Dictionary<string, string> texts;

    public string Get(string key)
    {
        if (texts == null)
        {
            var asset = Resources.Load<TextAsset>("data/localization");
            texts = asset != null
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text)
                : new Dictionary<string, string>();
        }

        string text;
        return texts.TryGetValue(key, out text) ? text : key;
    }
}
