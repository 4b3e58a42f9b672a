using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts a battle as the player does (`player Battle OPTIONS`) and runs its frames.
/// </summary>
public static class BattleRun
{
    /// <summary>
    /// Builds the "Battle" scene with the player's options (e.g. "--mission", "4") and runs one frame,
    /// so that every Start has run.
    /// </summary>
    public static GameController Start(params string[] options)
    {
        var args = new List<string> { "Battle" };
        args.AddRange(options);
        Scenes.Start(PlayerOptions.Parse(args.ToArray()));
        InputLines.RunFrames(Engine.RealStep);
        return GameController.Instance;
    }

    /// <summary>
    /// Runs frames until the condition holds or the seconds of frame time pass; whether it held.
    /// </summary>
    public static bool RunUntil(Func<bool> condition, float seconds)
    {
        for (float time = 0; time < seconds && !condition(); time += Engine.RealStep)
            InputLines.RunFrames(Engine.RealStep);
        return condition();
    }
}
