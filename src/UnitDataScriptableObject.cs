using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The art of one creature type, kept in the "battleunits" asset bundle under the type's name: its
/// animator, its prefabs (the unit's own prefab, named after the type, and its effects) and the
/// decals it leaves.
/// </summary>
public class UnitDataScriptableObject : ScriptableObject
{
    [SerializeField] private RuntimeAnimatorController animator;
    [SerializeField] private List<GameObject> prefabs = new List<GameObject>();
    [SerializeField] private Sprite spriteAfterDeath;
    [SerializeField] private Sprite spriteAfterSpawn;
    [SerializeField] private Sprite spriteAfterSpawnSpecial;
    [SerializeField] private Sprite spriteAfterMelee;

    public RuntimeAnimatorController Animator { get { return animator; } }

    public List<GameObject> Prefabs { get { return prefabs; } }

    public Sprite SpriteAfterDeath { get { return spriteAfterDeath; } }

    public Sprite SpriteAfterSpawn { get { return spriteAfterSpawn; } }

    public Sprite SpriteAfterSpawnSpecial { get { return spriteAfterSpawnSpecial; } }

    public Sprite SpriteAfterMelee { get { return spriteAfterMelee; } }
}
