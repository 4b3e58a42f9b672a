using UnityEngine;

/// <summary>
/// The light prefabs, loaded from Resources by colour.
/// </summary>
public class LightsStorage
{
    public enum Color
    {
        LightBlue
    }

    public FxRotatingLight SpawnLight(Color color, Transform parent, UnityEngine.Color tint)
    {
        GameObject prefab = Resources.Load<GameObject>("Lights/" + color);
        FxRotatingLight light = Object.Instantiate(prefab, parent, false).GetComponent<FxRotatingLight>();
        light.Init(tint);
        return light;
    }
}
