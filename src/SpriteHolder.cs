using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprites looked up by name.
/// </summary>
public class SpriteHolder : ScriptableObject
{
    [SerializeField] private List<Sprite> sprites;

    /// <summary>
    /// Null when there is no sprite of that name.
    /// </summary>
    public Sprite GetSprite(string name)
    {
        return sprites.Find(s => s.name == name);
    }

    public bool TryGetSprite(string name, out Sprite sprite)
    {
        sprite = GetSprite(name);
        return sprite != null;
    }
}
