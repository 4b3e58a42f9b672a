/*
 * Builds the base prefabs with blank sprites. Each public method creates a fresh prefab tree with
 * Prefabs.Create and PrefabChild, adds components to the root and children, and links them through
 * named fields. The private Animator, Explosions and HealthBar helpers supply the shared parts.
 * The bus and the bandit truck pass their explosion root into a behaviour's explosionOnDeath
 * field, while the barricade also gets the explosion children and a health bar. BanditTruck and
 * BanditsBase wrap their results in ScriptableObjects named after their asset names.
 */
using System.Collections.Generic;
using UnityEngine;
using static SceneObjects;

/// <summary>
/// The bases' prefabs and assets with blank art: the bus, the barricade, the bandit truck and the
/// bandits' base sprites.
/// </summary>
public static class BasePrefabs
{
    /// <summary>
    /// How many default BarricadePositions entries Barricade puts into its offsets list.
    /// </summary>
    private const int SetsCount = 10;

    public static BattleBus Bus()
    {
        GameObject prefab = Prefabs.Create("bus");
        prefab.transform.position = new Vector3(-347, 0, 0);
        var bus = prefab.AddComponent<BattleBus>();
        var busBehaviour = prefab.AddComponent<BusBehaviour>();
        SerializedFields.Set(bus, "carAudioSource", prefab.AddComponent<AudioSource>());
        // Equal to the x the prefab is placed at above (-347).
        SerializedFields.Set(bus, "stopX", -347f);

        GameObject carcass = PrefabChild(prefab, "carcass");
        carcass.AddComponent<SpriteRenderer>().sprite = Sprite.Blank("bus", 300, 150);
        SerializedFields.Set(bus, "carcass", carcass.transform);
        SerializedFields.Set(bus, "spawner", PrefabChild(prefab, "HumanSpawner").AddComponent<HumanSpawner>());

        GameObject billObject = PrefabChild(prefab, "bill");
        // Starts inactive; its sprite, animator and audio source are all on this child, not on the
        // bus root. Its clips are MoveFromBus 1 s, Fire 0.5 s and MoveToBus 1 s.
        billObject.SetActive(false);
        billObject.AddComponent<SpriteRenderer>().sprite = Sprite.Blank("bill", 40, 80);
        var bill = billObject.AddComponent<BusBill>();
        SerializedFields.Set(bill, "animator", Animator(billObject, new AnimationClip("MoveFromBus", 1f), new AnimationClip("Fire", 0.5f), new AnimationClip("MoveToBus", 1f)));
        SerializedFields.Set(bill, "audioSource", billObject.AddComponent<AudioSource>());
        SerializedFields.Set(bus, "bill", bill);

        SerializedFields.Set(busBehaviour, "explosionOnDeath", Explosions(prefab));
        SerializedFields.Set(busBehaviour, "healthBar", HealthBar(prefab));
        return bus;
    }

    public static BarricadeBehaviour Barricade(ZombieSpawner zombieSpawnerPrefab)
    {
        GameObject prefab = Prefabs.Create("barricade");
        var barricade = prefab.AddComponent<BarricadeBehaviour>();
        // Each child object is named after the field it fills, so the six renderers sit on
        // children called bg2, bg2Mask and so on.
        foreach (string sprite in new[] { "bg2", "bg2Mask", "bg1", "bg1Mask", "fg", "fgMask" })
            SerializedFields.Set(barricade, sprite, PrefabChild(prefab, sprite).AddComponent<SpriteRenderer>());

        GameObject zombieNode = PrefabChild(prefab, "zombieNode");
        // Starts inactive; the barricade receives both this node and the spawner prefab passed in
        // by the caller.
        zombieNode.SetActive(false);
        SerializedFields.Set(barricade, "zombieNode", zombieNode.transform);
        SerializedFields.Set(barricade, "zombieSpawnerPrefab", zombieSpawnerPrefab);

        // Two one-clip controllers, 0.5 s each, for the break effect. The fragment prefab below is
        // a separate 16x16 sprite with BarricadeBreakParticle.
        var breakParticles = new List<RuntimeAnimatorController>
        {
            new RuntimeAnimatorController(new AnimationClip("barricade_part1", 0.5f)),
            new RuntimeAnimatorController(new AnimationClip("barricade_part2", 0.5f))
        };
        SerializedFields.Set(barricade, "breakParticles", breakParticles);
        GameObject fragment = Prefabs.Create("barricade_fragment");
        fragment.AddComponent<SpriteRenderer>().sprite = Sprite.Blank("barricade_fragment", 16, 16);
        SerializedFields.Set(barricade, "breakParticlePrefab", fragment.AddComponent<BarricadeBreakParticle>());

        var offsets = new List<BarricadePositions>();
        for (int i = 0; i < SetsCount; i++)
            offsets.Add(new BarricadePositions());
        SerializedFields.Set(barricade, "offsets", offsets);
        // A new list copied from offsets: both hold the same ten elements, but adding or removing
        // entries in one list leaves the other unchanged.
        SerializedFields.Set(barricade, "eventOffsets", new List<BarricadePositions>(offsets));

        Explosions(prefab);
        SerializedFields.Set(barricade, "healthBar", HealthBar(prefab));
        return barricade;
    }

    /// <summary>
    /// The "bandittruck" asset of the "battleunits" bundle.
    /// </summary>
    public static BanditTruckScriptableObject BanditTruck()
    {
        GameObject prefab = Prefabs.Create("bandit_truck");
        prefab.transform.position = new Vector3(241, 0, 0);
        prefab.AddComponent<SpriteRenderer>().sprite = Sprite.Blank("bandit_truck", 200, 120);
        var controller = prefab.AddComponent<BanditTruckController>();
        var behaviour = prefab.AddComponent<BanditTruckBehaviour>();
        SerializedFields.Set(controller, "spawner", PrefabChild(prefab, "BanditSpawner").AddComponent<BanditSpawner>());
        SerializedFields.Set(controller, "behaviour", behaviour);
        SerializedFields.Set(behaviour, "explosionOnDeath", Explosions(prefab));
        SerializedFields.Set(behaviour, "healthBar", HealthBar(prefab));

        // The returned asset holds only the controller; the truck prefab with its behaviour,
        // spawner, explosions and health bar is reached through that reference.
        var truck = ScriptableObject.CreateInstance<BanditTruckScriptableObject>();
        truck.name = "bandittruck";
        SerializedFields.Set(truck, "controller", controller);
        return truck;
    }

    /// <summary>
    /// The "banditsbase" asset of the "backgroundmanager" bundle: the barricade's sprites for the
    /// bandits' base.
    /// </summary>
    public static BanditsBaseScriptable BanditsBase()
    {
        var sprites = ScriptableObject.CreateInstance<SpriteHolder>();
        var list = new List<Sprite>();
        // Same six names as the backdrop sets' barricade sprites, each prefixed, e.g. "bg1_mask"
        // becomes "banditsbase_bg1_mask"; all are 100x200.
        foreach (string name in new[] { "bg1", "bg1_mask", "bg2", "bg2_mask", "fg", "fg_mask" })
            list.Add(Sprite.Blank("banditsbase_" + name, 100, 200));
        SerializedFields.Set(sprites, "sprites", list);

        var banditsBase = ScriptableObject.CreateInstance<BanditsBaseScriptable>();
        banditsBase.name = "banditsbase";
        SerializedFields.Set(banditsBase, "sprites", sprites);
        return banditsBase;
    }

    /// <summary>
    /// Adds an Animator to go and gives it a new controller built from the clips, in the order
    /// passed.
    /// </summary>
    private static Animator Animator(GameObject go, params AnimationClip[] clips)
    {
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController(clips);
        return animator;
    }

    /// <summary>
    /// "ExplosionOnDeath" with explosion1 to explosion4, each a clip whose event in the middle
    /// reaches its AnimationEventHandler.
    /// </summary>
    private static GameObject Explosions(GameObject parent)
    {
        GameObject root = PrefabChild(parent, "ExplosionOnDeath");
        // The root and all four children start inactive; each child gets its own clip and Animator
        // rather than sharing one.
        root.SetActive(false);
        for (int i = 1; i <= 4; i++)
        {
            GameObject explosion = PrefabChild(root, "explosion" + i);
            explosion.SetActive(false);
            explosion.AddComponent<SpriteRenderer>();
            explosion.AddComponent<AnimationEventHandler>();
            var clip = new AnimationClip("base_explosion", 0.6f);
            // Fires at 0.3 s of the 0.6 s clip; the literal function name matches
            // EffectObjects.AnimationEventFunction.
            clip.AddEvent(new AnimationEvent { functionName = "OnAnimationEvent", time = 0.3f });
            Animator(explosion, clip);
        }
        return root;
    }

    private static FxHealthBar HealthBar(GameObject parent)
    {
        // Adds FxHealthBar on a new "HealthBar" child of parent and returns it; each caller stores
        // it in its own healthBar field.
        return PrefabChild(parent, "HealthBar").AddComponent<FxHealthBar>();
    }
}
