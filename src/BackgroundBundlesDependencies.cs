/*
 * Serialized pairing of a bundle key with the set ids whose battles need that bundle loaded.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BackgroundBundlesDependencies
{
    [SerializeField]
    private string key;
    [SerializeField]
    private List<int> sets;

    public string Key { get { return key; } }

    public bool NeedForSet(int set)
    {
        return sets.Contains(set);
    }
}
