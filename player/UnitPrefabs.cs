/*
 * Builds the "battleunits" asset bundle in code. Register first adds the plain types to
 * Behaviours, then for each mapped type makes a unit prefab with UnitPrefab and wraps it in unit
 * data with UnitData, named after the type; it then adds Bill's data (clips, no prefab), an extra
 * prefab for z_psy, and the item types built by other prefab builders, and finally registers the
 * bundle under its name. UnitData merges the common clips, the type's ExtraClips entry and the
 * call's own clips by clip name, so a later clip replaces an earlier one of the same name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CreatureType = CreatureTemplate.CreatureType;
using static SceneObjects;

/// <summary>
/// The units' art as Unity's asset bundle "battleunits" holds it, with blank placeholders: per
/// creature type a UnitDataScriptableObject named after the type, whose clips are the unit's
/// animator states and whose Prefabs hold the unit's own prefab (named after the type: BattleUnit
/// and the behaviour class on its root, the sprite under "SpriteContainer/Animator").
/// </summary>
public static class UnitPrefabs
{
    /// <summary>
    /// Used both to name the new bundle and to register it in Register.
    /// </summary>
    public const string BundleName = "battleunits";

    /// <summary>
    /// Each name is parsed into a CreatureType in Register, so each must match a member exactly or
    /// Enum.Parse throws; the first letter picks the behaviour.
    /// </summary>
    private static readonly string[] PlainTypes =
    {
        "z_naked", "z_girl", "z_cop", "z_monk", "z_builder", "z_firefighter", "z_chopper", "z_heavyGuard", "z_egg", "z_rotten", "z_offal",
        "h_naked", "h_farmer", "h_builder", "h_berserker", "h_glenn", "h_glenn2", "h_hero", "h_jailer", "b_naked", "b_biker", "b_builder", "b_farmer"
    };

    /// <summary>
    /// Several types share a class: z_undead and z_soldier both use UndeadBehaviour, h_swat and
    /// h_guard both use HumanRangeBehaviour.
    /// </summary>
    private static readonly Dictionary<CreatureType, Type> Behaviours = new Dictionary<CreatureType, Type>
    {
        { CreatureType.z_cheechmarin, typeof(SmokerBehaviour) },
        { CreatureType.z_tutorial, typeof(TutorialZombieBehaviour) },
        { CreatureType.z_boss, typeof(BossBehaviour) },
        { CreatureType.z_cephalopoda, typeof(CephalopodaBehaviour) },
        { CreatureType.z_alienCop, typeof(AlienCopBehaviour) },
        { CreatureType.z_preAlien, typeof(PreAlienBehaviour) },
        { CreatureType.z_preEgg, typeof(PreEggBehaviour) },
        { CreatureType.z_prisoner, typeof(PrisonerBehaviour) },
        { CreatureType.z_puke, typeof(PukeBehaviour) },
        { CreatureType.z_psy, typeof(PsyBehaviour) },
        { CreatureType.z_putrid, typeof(PutridBehaviour) },
        { CreatureType.z_shielder, typeof(ShielderBehaviour) },
        { CreatureType.z_sphere, typeof(SphereBehaviour) },
        { CreatureType.z_necromancer, typeof(NecromancerBehaviour) },
        { CreatureType.z_undead, typeof(UndeadBehaviour) },
        { CreatureType.z_soldier, typeof(UndeadBehaviour) },
        { CreatureType.z_witch, typeof(WitchBehaviour) },
        { CreatureType.z_yellowFat, typeof(YellowFatBehaviour) },

        { CreatureType.h_grenader, typeof(GrenaderBehaviour) },
        { CreatureType.h_chopper, typeof(HumanChopperBehaviour) },
        { CreatureType.h_mechanic, typeof(MechanicBehaviour) },
        { CreatureType.h_saw, typeof(SawBehaviour) },
        { CreatureType.h_swat, typeof(HumanRangeBehaviour) },
        { CreatureType.h_guard, typeof(HumanRangeBehaviour) },
        { CreatureType.h_cop, typeof(HumanCopBehaviour) },
        { CreatureType.h_specops, typeof(SpecopsBehaviour) },
        { CreatureType.h_firefighter, typeof(FlamethrowerBehaviour) },
        { CreatureType.h_heavyGuard, typeof(HeavyGuardBehaviour) },
        { CreatureType.h_medic, typeof(MedicBehaviour) },
        { CreatureType.h_soldierCap, typeof(SoldierCapBehaviour) }
    };

    /// <summary>
    /// The clips each type has beyond the common ones: name, length, looping, event times.
    /// </summary>
    private static readonly Dictionary<CreatureType, AnimationClip[]> ExtraClips = new Dictionary<CreatureType, AnimationClip[]>
    {
        { CreatureType.z_alienCop, new[] { Clip("Special", 1.2f, false, 0.3f, 0.6f, 0.9f) } },
        { CreatureType.z_necromancer, new[] { Clip("Special", 1.2f, false, 0.3f, 0.6f, 0.9f) } },
        { CreatureType.z_psy, new[] { Clip("Special", 1f, false, 0.5f) } },
        { CreatureType.z_shielder, new[] { Clip("Special", 1f, false, 0.5f) } },
        { CreatureType.z_puke, new[] { Clip("Special", 1f, false) } },
        { CreatureType.z_preEgg, new[] { Clip("Special", 1f, false) } },
        { CreatureType.z_witch, new[] { Clip("Move2", 0.5f, true) } },
        { CreatureType.z_yellowFat, new[] { Clip("Death", 1.2f, false, 0.3f, 0.6f, 0.9f) } },
        { CreatureType.h_grenader, new[] { Clip("Special", 0.8f, false, 0.4f) } },
        { CreatureType.h_chopper, new[] { Clip("Special", 1.2f, false, 0.15f, 0.45f, 0.75f, 1.05f) } },
        { CreatureType.h_mechanic, new[] { Clip("Move2", 0.6f, true), Clip("MeleeSpecial", 0.8f, false, 0.4f) } },
        { CreatureType.h_saw, new[] { Clip("SpecialStart", 0.5f, false), Clip("SpecialIdle", 0.3f, true, 0.15f) } },
        { CreatureType.h_swat, Ranged() },
        { CreatureType.h_guard, Ranged() },
        { CreatureType.h_firefighter, Ranged() },
        { CreatureType.h_cop, Ranged(Clip("Reload2", 0.5f, false)) },
        { CreatureType.h_specops, Ranged(Clip("Death", 1.2f, false, 0.2f, 0.45f, 0.7f, 0.95f)) },
        { CreatureType.h_heavyGuard, Ranged(Clip("ChangeState", 1f, false), Clip("Idle2", 1f, true), Clip("Move2", 0.8f, true),
            Clip("Fire2", 0.4f, false, 0.2f), Clip("Melee2", 0.6f, false, 0.3f)) },
        { CreatureType.h_medic, Ranged(Clip("Special", 0.8f, false, 0.4f)) },
        { CreatureType.h_soldierCap, Ranged(Clip("Special", 1f, false, 0.5f)) },
        { CreatureType.z_cheechmarin, new[] { Clip("Fire", 0.6f, false, 0.3f) } }
    };

    /// <summary>
    /// The unit object that GameController dresses as any creature (Bill): BattleUnit with no
    /// behaviour.
    /// </summary>
    public static BattleUnit BattleUnitPrefab()
    {
        // No behaviour is added, and Register does not put this prefab in the bundle.
        return UnitPrefab("BattleUnit", null);
    }

    /// <summary>
    /// Registers the "battleunits" bundle with every type's unit data; the other areas' assets of
    /// the bundle may be added to the returned bundle.
    /// </summary>
    public static AssetBundle Register()
    {
        var bundle = new AssetBundle(BundleName);
        foreach (string name in PlainTypes)
        {
            // A leading 'z' gives ZombieBehaviour and any other letter HumanBehaviour, so
            // "b_biker" gets HumanBehaviour; the indexer overwrites, so a second Register call
            // does not throw on existing keys.
            Behaviours[(CreatureType)Enum.Parse(typeof(CreatureType), name)] = name[0] == 'z' ? typeof(ZombieBehaviour) : typeof(HumanBehaviour);
        }
        foreach (KeyValuePair<CreatureType, Type> unit in Behaviours)
        {
            // The type's name serves as the asset's key, the prefab's name and, inside UnitData,
            // the data's name.
            bundle.Add(unit.Key.ToString(), UnitData(unit.Key, UnitPrefab(unit.Key.ToString(), unit.Value).gameObject));
        }
        // Bill gets no prefab; its three clips come after the common ones as the call's own clips.
        bundle.Add(CreatureType.b_bill.ToString(), UnitData(CreatureType.b_bill, null,
            Clip("FireMinigun", 0.3f, true, 0.1f), Clip("Appear", 0.6f, false), Clip("Disappear", 0.6f, false)));

        // Must run after the loop, since z_psy's data only enters the bundle there.
        UnitDataScriptableObject psy = bundle.LoadAsset<UnitDataScriptableObject>(CreatureType.z_psy.ToString());
        psy.Prefabs.Add(EffectObjects.PsyDisplacementExplosion());

        // The grenade is built inline: a 10 by 10 blank sprite and GrenadeBehaviour, named after
        // its type.
        GameObject grenade = Prefabs.Create(CreatureType.item_grenade.ToString());
        grenade.AddComponent<SpriteRenderer>().sprite = Sprite.Blank("grenade", 10, 10);
        grenade.AddComponent<GrenadeBehaviour>();
        bundle.Add(CreatureType.item_grenade.ToString(), UnitData(CreatureType.item_grenade, grenade));
        bundle.Add(CreatureType.item_red_barrel.ToString(), UnitData(CreatureType.item_red_barrel, EffectObjects.BarrelDrop()));
        // The bandit truck goes in as returned by BasePrefabs, not wrapped in unit data.
        bundle.Add("bandittruck", BasePrefabs.BanditTruck());
        bundle.Add(CreatureType.item_turret.ToString(), UnitData(CreatureType.item_turret, RangedObjects.Turret()));
        bundle.Add(CreatureType.item_medkit.ToString(), UnitData(CreatureType.item_medkit, RangedObjects.Medkit()));

        AssetBundle.Register(BundleName, bundle);
        return bundle;
    }

    /// <summary>
    /// The unit data of a type: its clips (the common ones, then the type's own) and its prefabs.
    /// </summary>
    public static UnitDataScriptableObject UnitData(CreatureType type, GameObject prefab, params AnimationClip[] clips)
    {
        var states = new Dictionary<string, AnimationClip>();
        var common = new[]
        {
            Clip("Idle", 1f, true), Clip("Move", 0.8f, true), Clip("Melee", 0.6f, false, 0.3f),
            Clip("MeleeCritical", 0.8f, false, 0.4f), Clip("Death", 0.8f, false, 0.4f),
            Clip("Spawn", 0.6f, false), Clip("Spawn2", 0.6f, false)
        };
        AnimationClip[] extra;
        // TryGetValue leaves extra null for a type with no entry, and Concat skips null lists.
        ExtraClips.TryGetValue(type, out extra);
        foreach (AnimationClip clip in Concat(common, extra, clips))
        {
            // A same-named later clip replaces the earlier one: z_yellowFat's Death (1.2 s, events
            // at 0.3, 0.6, 0.9) replaces the common Death (0.8 s, event at 0.4).
            states[clip.name] = clip;
        }

        var data = ScriptableObject.CreateInstance<UnitDataScriptableObject>();
        data.name = type.ToString();
        // The controller gets one clip per state name, taken from the merged dictionary.
        SerializedFields.Set(data, "animator", new RuntimeAnimatorController(new List<AnimationClip>(states.Values).ToArray()));
        if (prefab != null)
        {
            data.Prefabs.Add(prefab);
        }
        // Only types whose name starts with "h_" get a leftover sprite, 60 by 20, named for
        // example "h_cop_after_death".
        if (type.ToString().StartsWith("h_"))
        {
            SerializedFields.Set(data, "spriteAfterDeath", Sprite.Blank(type + "_after_death", 60, 20));
        }
        if (type == CreatureType.z_naked)
        {
            SerializedFields.Set(data, "spriteAfterSpawnSpecial", Sprite.Blank(type + "_after_spawn_special", 60, 20));
        }
        return data;
    }

    /// <summary>
    /// A unit prefab: BattleUnit, its sound and the behaviour on the root, the sprite and animator
    /// under "SpriteContainer/Animator".
    /// </summary>
    public static BattleUnit UnitPrefab(string name, Type behaviour)
    {
        // The root carries an AudioSource, BattleUnit and the behaviour; the sprite, animator and
        // event handler share the "Animator" child.
        GameObject root = Prefabs.Create(name);
        root.AddComponent<AudioSource>();
        GameObject container = PrefabChild(root, "SpriteContainer");
        GameObject sprite = PrefabChild(container, "Animator");
        // Every unit sprite is a blank 60 by 100 named after the unit.
        sprite.AddComponent<SpriteRenderer>().sprite = Sprite.Blank(name, 60, 100);
        var animator = sprite.AddComponent<Animator>();
        sprite.AddComponent<AnimationEventHandler>();

        var unit = root.AddComponent<BattleUnit>();
        SerializedFields.Set(unit, "spriteContainer", container.transform);
        SerializedFields.Set(unit, "animator", animator);
        if (behaviour != null)
        {
            // The behaviour goes on last, after BattleUnit's fields have been set.
            root.AddComponent(behaviour);
        }
        return unit;
    }

    /// <summary>
    /// The clips of a shooter: aim, fire (the shot's event) and reload, then its own.
    /// </summary>
    private static AnimationClip[] Ranged(params AnimationClip[] own)
    {
        // The three shooter clips come first and the type's own after, so an own clip with the
        // same name would win in UnitData.
        var clips = new List<AnimationClip> { Clip("Aim", 0.4f, true), Clip("Fire", 0.4f, false, 0.2f), Clip("Reload", 0.8f, false) };
        clips.AddRange(own);
        return clips.ToArray();
    }

    /// <summary>
    /// Each clip is rebuilt from its name, length, looping and events, so the controller receives
    /// new clip objects while the static ExtraClips arrays stay apart from any one controller.
    /// </summary>
    private static IEnumerable<AnimationClip> Concat(params AnimationClip[][] lists)
    {
        foreach (AnimationClip[] list in lists)
        {
            if (list == null)
            {
                continue;
            }
            foreach (AnimationClip clip in list)
            {
                yield return new AnimationClip(clip.name, clip.length, clip.isLooping) { events = clip.events };
            }
        }
    }

    /// <summary>
    /// Unlike RangedObjects' helper, this one also takes the looping flag.
    /// </summary>
    private static AnimationClip Clip(string name, float length, bool loop, params float[] eventTimes)
    {
        var clip = new AnimationClip(name, length, loop);
        foreach (float time in eventTimes)
        {
            clip.AddEvent(new AnimationEvent { functionName = EffectObjects.AnimationEventFunction, time = time });
        }
        return clip;
    }
}
