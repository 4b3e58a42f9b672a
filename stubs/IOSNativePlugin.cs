// Stand-in for the game's iOS plug-in (UIApplication canOpenURL and openURL): no app installed
// unless a test installs one.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stands in for the game's iOS plug-in (UIApplication canOpenURL and openURL): a URL opens when an
/// installed app handles its scheme. No app is installed unless a test installs one.
/// </summary>
public static class IOSNativePlugin
{
    private static readonly HashSet<string> installedSchemes = new HashSet<string>();

    public static void InstallApp(string scheme)
    {
        installedSchemes.Add(scheme);
    }

    public static void UninstallApp(string scheme)
    {
        installedSchemes.Remove(scheme);
    }

    public static bool _canOpenURL(string url)
    {
        return installedSchemes.Contains(Scheme(url));
    }

    public static void _openURL(string url)
    {
        Debug.Log("iOS: openURL " + url + (_canOpenURL(url) ? "" : ": no app handles it"));
    }

    private static string Scheme(string url)
    {
        int colon = url.IndexOf(':');
        return colon < 0 ? url : url.Substring(0, colon);
    }
}
