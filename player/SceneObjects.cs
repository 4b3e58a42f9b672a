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
    /// A new prefab asset with these components; its component T.
    /// </summary>
    public static T Prefab<T>(string name, params Type[] components) where T : Component
    {
        GameObject prefab = Prefabs.Create(name);
        foreach (Type component in components)
            prefab.AddComponent(component);
        return prefab.GetComponent<T>() ?? prefab.AddComponent<T>();
    }

    /// <summary>
    /// A new part of a prefab, under parent, with these components.
    /// </summary>
    public static GameObject PrefabChild(GameObject parent, string name, params Type[] components)
    {
        GameObject child = Prefabs.Create(name);
        child.transform.SetParent(parent.transform, false);
        foreach (Type component in components)
            child.AddComponent(component);
        return child;
    }

    /// <summary>
    /// A new UI part of a prefab (with a RectTransform), under parent, with these components.
    /// </summary>
    public static GameObject UIChild(GameObject parent, string name, params Type[] components)
    {
        GameObject child = PrefabChild(parent, name, typeof(RectTransform));
        foreach (Type component in components)
            child.AddComponent(component);
        return child;
    }

    public static GameObject UIChild(Component parent, string name, params Type[] components)
    {
        return UIChild(parent.gameObject, name, components);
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
