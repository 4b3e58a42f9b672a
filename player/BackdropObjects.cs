/*
 * Creates the battle backdrop's assets with blank sprites, and the scene objects that use them.
 * RegisterBundle registers one bundle holding a SetBattleResourcesScriptable per set id.
 * SetResources builds each of these from the shared parallax and barricade name lists, plus one
 * background and one foreground ground prefab. The remaining methods build the background manager
 * and leaf manager under a given parent, and the crows, rain and reflections prefabs. Every
 * component link is written through SerializedFields.Set, with the target field's name as a
 * string.
 */
using System.Collections.Generic;
using UnityEngine;
using static SceneObjects;

/// <summary>
/// The battle backdrop's objects and assets: the background manager with its layers, the sets' art in
/// the "backgroundmanager" bundle, the leaves, the crows and the rain effects, with blank art.
/// </summary>
public static class BackdropObjects
{
    /// <summary>
    /// RegisterBundle constructs and registers the bundle under this one name; callers add further
    /// assets to the returned object.
    /// </summary>
    public const string BundleName = "backgroundmanager";

    // Every set has the same art names: parallax sprites (width, height), the puddle mask and
    // the barricade sprites.
    private static readonly Dictionary<string, Vector2> ParallaxSprites = new Dictionary<string, Vector2>
    {
        { "sky", new Vector2(400, 300) },
        { "far_forest", new Vector2(300, 200) },
        { "forest", new Vector2(256, 180) },
        { "road", new Vector2(384, 120) },
        { "puddles", new Vector2(766, 60) }
    };

    /// <summary>
    /// Three sprite-and-mask pairs. SetResources makes each one a 100x200 blank, and
    /// BasePrefabs.BanditsBase repeats the same six names with a "banditsbase_" prefix.
    /// </summary>
    private static readonly string[] BarricadeSprites = { "bg1", "bg1_mask", "bg2", "bg2_mask", "fg", "fg_mask" };

    /// <summary>
    /// The bundle with one SetBattleResourcesScriptable per set id, named by the id; other assets of
    /// the bundle may be added to it before it is loaded.
    /// </summary>
    public static AssetBundle RegisterBundle(params int[] setIds)
    {
        var bundle = new AssetBundle(BundleName);
        // Each id becomes an asset keyed by its decimal string, e.g. ids 1, 2, 3 give "1", "2" and
        // "3". With no ids the bundle is still registered, just without set assets.
        foreach (int setId in setIds)
            bundle.Add(setId.ToString(), SetResources(setId));
        AssetBundle.Register(BundleName, bundle);
        return bundle;
    }

    /// <summary>
    /// Every call builds new holders and sprites, so sets share names and sizes but no objects.
    /// Each set gets five parallax sprites from ParallaxSprites (e.g. "sky" at 400x300), six
    /// 100x200 barricade sprites, and one ground prefab each for backgrounds and foregrounds.
    /// </summary>
    private static SetBattleResourcesScriptable SetResources(int setId)
    {
        var parallax = ScriptableObject.CreateInstance<SpriteHolder>();
        var sprites = new List<Sprite>();
        foreach (KeyValuePair<string, Vector2> sprite in ParallaxSprites)
            sprites.Add(Sprite.Blank(sprite.Key, sprite.Value.x, sprite.Value.y));
        SerializedFields.Set(parallax, "sprites", sprites);

        var barricade = ScriptableObject.CreateInstance<SpriteHolder>();
        var barricadeSprites = new List<Sprite>();
        foreach (string name in BarricadeSprites)
            barricadeSprites.Add(Sprite.Blank(name, 100, 200));
        SerializedFields.Set(barricade, "sprites", barricadeSprites);

        var backgrounds = ScriptableObject.CreateInstance<PrefabsHolder>();
        SerializedFields.Set(backgrounds, "prefabs", new List<GameObject> { Ground("background", -10) });
        var foregrounds = ScriptableObject.CreateInstance<PrefabsHolder>();
        SerializedFields.Set(foregrounds, "prefabs", new List<GameObject> { Ground("foreground", 100) });

        var resources = ScriptableObject.CreateInstance<SetBattleResourcesScriptable>();
        // Named by the id, so the asset's own name matches the key RegisterBundle adds it under.
        resources.name = setId.ToString();
        SerializedFields.Set(resources, "parallax", parallax);
        SerializedFields.Set(resources, "barricade", barricade);
        SerializedFields.Set(resources, "backgrounds", backgrounds);
        SerializedFields.Set(resources, "foregrounds", foregrounds);
        return resources;
    }

    /// <summary>
    /// Each call makes a new 766x100 prefab. In the same sorting layer, sorting order -10 draws the
    /// background behind renderers left at order 0, and 100 draws the foreground in front of them.
    /// </summary>
    private static GameObject Ground(string name, int sortingOrder)
    {
        GameObject prefab = Prefabs.Create(name);
        var renderer = prefab.AddComponent<SpriteRenderer>();
        renderer.sprite = Sprite.Blank(name, 766, 100);
        renderer.sortingOrder = sortingOrder;
        return prefab;
    }

    /// <summary>
    /// The background manager under the level object; its layers, sand and rain are children of it.
    /// </summary>
    public static BackgroundManager CreateBackgroundManager(Transform level)
    {
        GameObject go = SceneObjects.Create("BackgroundManager", level);
        var manager = go.AddComponent<BackgroundManager>();
        SerializedFields.Set(manager, "levelTransform", level);
        // Each name gets a child object and fills the field named name plus "Transform", e.g.
        // "farForests" sets farForestsTransform.
        foreach (string layer in new[] { "sky", "farForests", "forests", "roads", "background", "foreground", "sandEffect", "rainEffect" })
            SerializedFields.Set(manager, layer + "Transform", SceneObjects.Create(layer, go.transform).transform);

        // The sand particle system sits beside the layer children and starts inactive. It is
        // separate from the sandEffect child created in the loop above.
        GameObject sand = SceneObjects.Create("sand_particles", go.transform, typeof(ParticleSystem));
        sand.SetActive(false);
        SerializedFields.Set(manager, "sandEffectParticleSystem", sand.GetComponent<ParticleSystem>());
        SerializedFields.Set(manager, "gradientShader", Shader.Find("Sprites/SandGradient"));
        SerializedFields.Set(manager, "dependencies", new List<BackgroundBundlesDependencies>());
        return manager;
    }

    /// <summary>
    /// Inactive, as in the scene; the battle turns it on for the sets with leaves.
    /// </summary>
    public static LeafManager CreateLeafManager(Transform parent)
    {
        GameObject go = SceneObjects.Create("LeafManager", parent);
        go.SetActive(false);
        var leaves = go.AddComponent<LeafManager>();
        GameObject leaf = Prefabs.Create("leaf");
        leaf.AddComponent<SpriteRenderer>().sprite = Sprite.Blank("leaf", 8, 8);
        SerializedFields.Set(leaves, "leafPrefab", leaf);
        return leaves;
    }

    public static SittingCrowsPlace CrowsPlacePrefab()
    {
        GameObject prefab = Prefabs.Create("crows_place");
        // The crows' fixed local position. The sitting and fly_away clips (1 s and 2 s) go on an
        // Animator on this same object.
        prefab.transform.localPosition = new Vector3(500, 40, 0);
        var crows = prefab.AddComponent<SittingCrowsPlace>();
        var animator = prefab.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController(new[] { new AnimationClip("sitting", 1f), new AnimationClip("fly_away", 2f) });
        SerializedFields.Set(crows, "animator", animator);
        return crows;
    }

    public static FxRain FxRainPrefab()
    {
        GameObject prefab = Prefabs.Create("fx_rain");
        var rain = prefab.AddComponent<FxRain>();
        GameObject reflections = PrefabChild(prefab, "reflections");
        GameObject puddles = PrefabChild(prefab, "puddles");
        SerializedFields.Set(rain, "parentForReflections", reflections.transform);
        SerializedFields.Set(rain, "puddles", puddles.AddComponent<SpriteRenderer>());
        return rain;
    }

    public static FxReflections FxReflectionsPrefab()
    {
        GameObject prefab = Prefabs.Create("fx_reflections");
        var reflections = prefab.AddComponent<FxReflections>();
        // The animator and renderer sit on the "reflection" child; the prefab root holds only
        // FxReflections.
        GameObject sprite = PrefabChild(prefab, "reflection");
        sprite.AddComponent<SpriteRenderer>();
        var animator = sprite.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController(new[] { new AnimationClip("ripple", 1f) });
        SerializedFields.Set(reflections, "reflectionsAnimator", animator);
        return reflections;
    }
}
