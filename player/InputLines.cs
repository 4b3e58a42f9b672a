using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Reads the input lines (wait, click, show, scene, quit) and runs frames; with no input left it plays
/// on until the game quits or the time limit passes.
/// </summary>
public class InputLines
{
    private readonly PlayerOptions options;

    public InputLines(PlayerOptions options)
    {
        this.options = options;
    }

    public void Run(TextReader reader)
    {
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            if (Engine.QuitRequested || !Execute(line.Trim()))
                return;
        }

        RunFrames(options.TimeLimit - Time.unscaledTime);
    }

    /// <summary>
    /// Runs one input line; false when the player must stop.
    /// </summary>
    public bool Execute(string line)
    {
        if (line.Length == 0 || line.StartsWith("#"))
            return true;

        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (command)
        {
            case "wait":
                float seconds;
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    Debug.LogError("Player: wait needs seconds: " + line);
                else
                    RunFrames(seconds);
                return !Engine.QuitRequested;
            case "click":
                Click(argument);
                return true;
            case "show":
                Show(argument);
                return true;
            case "scene":
                SceneManager.LoadScene(argument);
                return true;
            case "quit":
                return false;
        }

        Debug.LogError("Player: unknown input line: " + line);
        return true;
    }

    /// <summary>
    /// Runs frames for the given seconds of real frame time, or until the game quits.
    /// </summary>
    public static void RunFrames(float seconds)
    {
        int frames = Mathf.RoundToInt(seconds / Engine.RealStep);
        for (int i = 0; i < frames && !Engine.QuitRequested; i++)
            Engine.Step();
    }

    public static void Click(string path)
    {
        GameObject target = Find(path);
        if (target == null)
        {
            Debug.LogWarning("Player: click " + path + ": no active object there");
            return;
        }

        var button = target.GetComponent<Button>();
        var toggle = target.GetComponent<Toggle>();
        bool clicked = button != null ? button.Click() : toggle != null && toggle.Click();
        Debug.Log("Player: click " + path + (clicked ? "" : ": refused (not interactable)"));
    }

    /// <summary>
    /// The active object at a path, as GameObject.Find takes it; a part NAME[N] takes the Nth (from 1)
    /// of the objects of that name that the path reaches there.
    /// </summary>
    public static GameObject Find(string path)
    {
        if (!path.Contains("["))
            return GameObject.Find(path);

        IEnumerable<Transform> found = null;
        foreach (string part in path.Trim('/').Split('/'))
        {
            string name = part;
            int n = 0;
            int open = part.LastIndexOf('[');
            if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out n))
                name = part.Substring(0, open);
            found = (found == null ? UnityEngine.Object.FindObjectsOfType<Transform>() : found.SelectMany(t => t.Cast<Transform>()))
                .Where(t => t.gameObject.activeSelf && t.name == name).ToList();
            if (n > 0)
                found = found.Skip(n - 1).Take(1);
        }
        return found.Select(t => t.gameObject).FirstOrDefault();
    }

    /// <summary>
    /// Stands in for the map screen's buttons: the scene's MenuManager shows the menu of that class; a
    /// debug panel, which is no menu, is opened by the Map scene.
    /// </summary>
    public static void Show(string menuName)
    {
        Type type = typeof(Game).Assembly.GetTypes().FirstOrDefault(t => t.Name == menuName);
        if (type == null)
        {
            Debug.LogWarning("Player: show " + menuName + ": no such class");
            return;
        }

        bool shown;
        if (typeof(CommonMenu).IsAssignableFrom(type))
        {
            shown = MenuManager.Instance != null;
            if (shown)
                MenuManager.Instance.Show(type);
        }
        else
        {
            shown = MapScene.ShowPanel(type);
        }

        Debug.Log("Player: show " + menuName + (shown ? "" : ": not in this scene"));
    }
}
