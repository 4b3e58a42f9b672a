using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers on engine types.
/// </summary>
public static class UnityExtensions
{
    public static Color Clone(this Color color)
    {
        return new Color(color.r, color.g, color.b, color.a);
    }

    public static void SetAlpha(this RawImage image, float alpha)
    {
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }
}
