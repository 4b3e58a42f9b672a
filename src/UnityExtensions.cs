/*
 * Extension methods that change one component of a color or position. Color, Vector2 and Vector3
 * are structs, so each method reads the value, edits its copy and assigns it back. Setting a field
 * on the property's returned copy would not reach the object.
 */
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

    public static void SetAlpha(this SpriteRenderer renderer, float alpha)
    {
        Color color = renderer.color;
        color.a = alpha;
        renderer.color = color;
    }

    public static void SetLocalY(this Transform transform, float y)
    {
        Vector3 position = transform.localPosition;
        position.y = y;
        transform.localPosition = position;
    }

    public static void SetAnchoredPosX(this RectTransform transform, float x)
    {
        Vector2 position = transform.anchoredPosition;
        position.x = x;
        transform.anchoredPosition = position;
    }

    public static void SetAnchoredPosY(this RectTransform transform, float y)
    {
        Vector2 position = transform.anchoredPosition;
        position.y = y;
        transform.anchoredPosition = position;
    }

    /// <summary>
    /// Destroys every child; they go at the end of the frame, as Destroy does.
    /// </summary>
    public static void DestroyChilds(this Transform transform)
    {
        // Destroy only schedules removal, so childCount and GetChild stay unchanged during the
        // loop and every index up to childCount - 1 stays valid.
        for (int i = 0; i < transform.childCount; i++)
            Object.Destroy(transform.GetChild(i).gameObject);
    }
}
