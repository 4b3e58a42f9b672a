using UnityEngine;

/// <summary>
/// Screen sizes for the battle camera and the HUD.
/// </summary>
public static class ScreenUtils
{
    /// <summary>
    /// The width of the battle that the camera shows, in world units.
    /// </summary>
    public const float BattleViewWidth = 768;

    public enum Edge
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>
    /// Pixels per world unit, so that the camera shows BattleViewWidth.
    /// </summary>
    public static float GetZoomForBattleCamera()
    {
        return Screen.width / BattleViewWidth;
    }

    /// <summary>
    /// How far the safe area keeps in from the screen's edge, in pixels.
    /// </summary>
    public static int GetSafeAreaInsetForHUD(Edge edge)
    {
        Rect safe = Screen.safeArea;
        switch (edge)
        {
            case Edge.Left:
                return (int)safe.xMin;
            case Edge.Right:
                return (int)(Screen.width - safe.xMax);
            case Edge.Bottom:
                return (int)safe.yMin;
            default:
                return (int)(Screen.height - safe.yMax);
        }
    }
}
