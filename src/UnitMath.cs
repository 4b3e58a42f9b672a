using UnityEngine;

public static class UnitMath
{
    /// <summary>
    /// Size of the overlap of segments [a1, a2] and [b1, b2]: 0 when they only touch, negative
    /// (minus the gap) when they do not meet.
    /// </summary>
    public static int GetIntersectionSizeOf2Segments(float a1, float a2, float b1, float b2)
    {
        float start = Mathf.Max(Mathf.Min(a1, a2), Mathf.Min(b1, b2));
        float end = Mathf.Min(Mathf.Max(a1, a2), Mathf.Max(b1, b2));
        return Mathf.FloorToInt(end - start);
    }
}
