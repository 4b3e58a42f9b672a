using UnityEngine;

/// <summary>
/// The bandit base's asset bundle content: the sprites that replace the barricade's.
/// </summary>
public class BanditsBaseScriptable : ScriptableObject
{
    [SerializeField] private SpriteHolder sprites;

    public SpriteHolder Sprites { get { return sprites; } }
}
