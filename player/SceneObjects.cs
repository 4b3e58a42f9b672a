using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a scene's objects as Unity loads a scene file: every object is wired first and woken after,
/// so Awake sees its serialized fields set.
/// </summary>
public static class SceneObjects
{
    private static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>
    /// A new object; a root object stays inactive until Activate.
    /// </summary>
    public static GameObject Create(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent == null)
        {
            go.SetActive(false);
            roots.Add(go);
        }
        else
        {
            go.transform.SetParent(parent, false);
        }

        foreach (Type component in components)
            go.AddComponent(component);
        return go;
    }

    /// <summary>
    /// Activates the root objects made since the last call, in the order they were made.
    /// </summary>
    public static void Activate()
    {
        var made = roots.ToArray();
        roots.Clear();
        foreach (GameObject go in made)
            go.SetActive(true);
    }
}
