/*
 * Asset holding serialized sprite and prefab holders for one set; BackgroundManager loads it from
 * the bundle keyed by the set id and reads parallax sprites and ground prefabs from it.
 */
using UnityEngine;

public class SetBattleResourcesScriptable : ScriptableObject
{
    [SerializeField]
    private SpriteHolder parallax;

    [SerializeField]
    private SpriteHolder barricade;

    [SerializeField]
    private PrefabsHolder backgrounds;

    [SerializeField]
    private PrefabsHolder foregrounds;

    public SpriteHolder Parallax
    {
        get { return parallax; }
    }

    public SpriteHolder Barricade
    {
        get { return barricade; }
    }

    public PrefabsHolder Backgrounds
    {
        get { return backgrounds; }
    }

    public PrefabsHolder Foregrounds
    {
        get { return foregrounds; }
    }
}
