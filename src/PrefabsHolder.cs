using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prefabs looked up by name.
/// </summary>
public class PrefabsHolder : ScriptableObject
{
    [SerializeField] private List<GameObject> prefabs;

    /// <summary>
    /// Null when there is no prefab of that name.
    /// </summary>
    public GameObject GetPrefab(string name)
    {
        return prefabs.Find(p => p.name == name);
    }
}
