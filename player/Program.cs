using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Unity's part: builds the first scene's object, registers the scenes, runs the frame loop and passes
/// on the input lines.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        PlayerOptions options;
        try
        {
            options = PlayerOptions.Parse(args);
        }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message);
            Console.Error.WriteLine(PlayerOptions.Usage);
            return 2;
        }

        Scenes.Start(options);
        var input = new InputLines(options);
        input.Run(Console.In);
        Engine.Quit();
        Debug.Log("Player: stopped at frame " + Time.frameCount + " in scene " + SceneManager.GetActiveScene().name);
        return 0;
    }
}
