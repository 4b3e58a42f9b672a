using UnityEngine;

/// <summary>
/// The tint of a unit's sprite.
/// </summary>
public class ColorController
{
    private readonly SpriteRenderer sprite;
    private Color blendColor = Color.white;

    public ColorController(SpriteRenderer sprite)
    {
        this.sprite = sprite;
    }

    public void SetColor(Color color)
    {
        blendColor = color;
        sprite.color = color;
    }

    /// <summary>
    /// The colour the unit was given, whatever the sprite shows now.
    /// </summary>
    public Color GetRealBlendColor()
    {
        return blendColor;
    }

    public void InstantHide()
    {
        var c = sprite.color;
        c.a = 0f;
        sprite.color = c;
    }
}
