using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The command line: the scene to load and the options that the game's settings need.
/// </summary>
public class PlayerOptions
{
    public const string Usage =
        "usage: player SCENE [--mission N] [--pvp [room]] [--event] [--seed N] [--platform android|ios|editor|linux] [--sign-in NAME] [--time SECONDS] [--trace] [--development]";

    public string Scene { get; private set; }

    public int? Mission { get; private set; }

    public bool PvP { get; private set; }

    /// <summary>
    /// A PvP room fight (every enemy of the room in turn) rather than one enemy.
    /// </summary>
    public bool PvPRoom { get; private set; }

    public bool Event { get; private set; }

    public int? Seed { get; private set; }

    public RuntimePlatform Platform { get; private set; }

    /// <summary>
    /// The Google Play Games / Game Center account signed in on the device, or null for none.
    /// </summary>
    public string Account { get; private set; }

    /// <summary>
    /// Whether the engine prints what it plays, makes and destroys.
    /// </summary>
    public bool Trace { get; private set; }

    /// <summary>
    /// A development build rather than a production one.
    /// </summary>
    public bool Development { get; private set; }

    /// <summary>
    /// Seconds of real frame time after which the player stops when no input is left.
    /// </summary>
    public float TimeLimit { get; private set; }

    public static PlayerOptions Parse(string[] args)
    {
        var options = new PlayerOptions { Platform = RuntimePlatform.LinuxPlayer, TimeLimit = 900 };
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--mission":
                    options.Mission = ParseInt(args, ++i);
                    break;
                case "--pvp":
                    options.PvP = true;
                    if (i + 1 < args.Length && args[i + 1] == "room")
                    {
                        options.PvPRoom = true;
                        i++;
                    }
                    break;
                case "--event":
                    options.Event = true;
                    break;
                case "--trace":
                    options.Trace = true;
                    break;
                case "--development":
                    options.Development = true;
                    break;
                case "--seed":
                    options.Seed = ParseInt(args, ++i);
                    break;
                case "--time":
                    options.TimeLimit = ParseInt(args, ++i);
                    break;
                case "--platform":
                    options.Platform = ParsePlatform(Value(args, ++i));
                    break;
                case "--sign-in":
                    options.Account = Value(args, ++i);
                    break;
                default:
                    if (args[i].StartsWith("--") || options.Scene != null)
                        throw new ArgumentException("unknown argument: " + args[i]);
                    options.Scene = args[i];
                    break;
            }
        }

        if (options.Scene == null)
            throw new ArgumentException("no scene named");
        return options;
    }

    private static string Value(string[] args, int i)
    {
        if (i >= args.Length)
            throw new ArgumentException("missing value after " + args[i - 1]);
        return args[i];
    }

    private static int ParseInt(string[] args, int i)
    {
        int value;
        if (!int.TryParse(Value(args, i), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            throw new ArgumentException("not a number: " + args[i]);
        return value;
    }

    private static RuntimePlatform ParsePlatform(string name)
    {
        switch (name)
        {
            case "android": return RuntimePlatform.Android;
            case "ios": return RuntimePlatform.IPhonePlayer;
            case "editor": return RuntimePlatform.LinuxEditor;
            case "linux": return RuntimePlatform.LinuxPlayer;
        }
        throw new ArgumentException("unknown platform: " + name);
    }
}
