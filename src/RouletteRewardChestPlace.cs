using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where the roulette's reward chests stand: one row, centred, Spacing apart.
/// </summary>
public static class RouletteRewardChestPlace
{
    private const float Spacing = 160f;

    public static List<Vector2> GetChestsPositions(int count)
    {
        var positions = new List<Vector2>();
        for (int i = 0; i < count; i++)
            positions.Add(new Vector2((i - (count - 1) / 2f) * Spacing, 0f));
        return positions;
    }
}
