using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's data files, as Unity would ship them: each data/NAME.json becomes the TextAsset "data/NAME".
/// </summary>
public static class GameData
{
    public static void Register()
    {
        string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        if (!Directory.Exists(folder))
            return;

        foreach (string file in Directory.GetFiles(folder, "*.json"))
        {
            string name = Path.GetFileNameWithoutExtension(file);
            Resources.Register("data/" + name, new TextAsset(name, File.ReadAllText(file)));
        }
    }
}
