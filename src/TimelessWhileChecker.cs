using System;
using UnityEngine;

/// <summary>
/// Catches a loop that keeps going without yielding: too many passes in one frame throw.
/// </summary>
public class TimelessWhileChecker
{
    private const int MaxPassesPerFrame = 1000;

    private int frame = -1;
    private int passes;

    public void CheckTimelessWhile(Func<string> getInfo)
    {
        if (frame != Time.frameCount)
        {
            frame = Time.frameCount;
            passes = 0;
        }
        if (++passes > MaxPassesPerFrame)
        {
            throw new Exception("Timeless while: " + getInfo());
        }
    }
}
