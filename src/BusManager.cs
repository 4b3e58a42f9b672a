/*
 * Adds up a bus feature from the data/bus text asset, which is loaded on first use.
 * GetFeatureValue reads the parts mounted at that moment and adds each part's share. Full also
 * adds the bus's own base value. For example, a Shield base of 50 with two mounted parts worth 10
 * each gives 70 for Full and 20 for PlacedParts.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The bus's features: its own values from data/bus.json plus what the mounted parts add.
/// </summary>
public class BusManager
{
    public enum Feature
    {
        Durability,
        Shield
    }

    public enum FeatureSource
    {
        Full,
        PlacedParts
    }

    private class BusData
    {
        /// <summary>
        /// Json.NET keeps these empty dictionaries when the JSON omits the key, so the lookups
        /// below find nothing and return 0.
        /// </summary>
        public Dictionary<Feature, int> Features = new Dictionary<Feature, int>();
        public Dictionary<CarPartId, Dictionary<Feature, int>> Parts = new Dictionary<CarPartId, Dictionary<Feature, int>>();
    }

    private static BusManager instance = new BusManager();
    public static BusManager Instance { get { return instance; } }

    private BusData data;

    private BusData Data
    {
        get
        {
            if (data == null)
                data = JsonConvert.DeserializeObject<BusData>(Resources.Load<TextAsset>("data/bus").text);
            return data;
        }
    }

    public int GetFeatureValue(Feature feature, FeatureSource source)
    {
        int value = 0;
        foreach (var part in CarPartsManager.Instance.PlacedParts)
            value += GetPartFeatureValue(part.Id, feature);

        if (source == FeatureSource.Full)
            value += GetValue(Data.Features, feature);
        return value;
    }

    public int GetPartFeatureValue(CarPartId id, Feature feature)
    {
        Dictionary<Feature, int> features;
        // A part kind with no entry adds nothing.
        return Data.Parts.TryGetValue(id, out features) ? GetValue(features, feature) : 0;
    }

    private static int GetValue(Dictionary<Feature, int> features, Feature feature)
    {
        int value;
        return features.TryGetValue(feature, out value) ? value : 0;
    }
}
