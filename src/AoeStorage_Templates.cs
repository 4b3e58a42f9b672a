/*
 * Load must run before Spawn. Load fills a table of three templates, each a lifetime, a
 * unit-tracking flag and a half size plus the effects that act on the zone. Spawn then makes a
 * child object at a position and initializes an AoeObject from the named template.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the area-effect templates once and spawns zones from them.
/// </summary>
public class AoeStorage_Templates : MonoBehaviour
{
    [SerializeField] private GameObject dustPrefab;
    [SerializeField] private GameObject smallFirePrefab;

    private Dictionary<Aoe.Template, AoeTemplate> templates;

    public void Load(FireZonesTracker fireZonesTracker)
    {
        // A second Load rebuilds the table, so new effect instances are bound to the tracker
        // passed in.
        templates = new Dictionary<Aoe.Template, AoeTemplate>();

        templates.Add(Aoe.Template.SimpleDust, CreateTemplate(1f, false, Vector2.zero,
            new AoeEffectPrefab(dustPrefab)));

        // This zone has no visuals, only the effect that raises a naked zombie on each Spawn
        // event, and it does not track units.
        var spawnOptions = new AoeOptions<Aoe.EffectOption>();
        spawnOptions[Aoe.EffectOption.SpawnType] = CreatureTemplate.CreatureType.z_naked;
        var spawnUnits = new AoeEffect_spawnUnits();
        spawnUnits.AoeEffectInit(spawnOptions);
        templates.Add(Aoe.Template.NecromancerZone, CreateTemplate(0f, false, new Vector2(40, 20), spawnUnits));

        var fireOptions = new AoeOptions<Aoe.EffectOption>();
        fireOptions[Aoe.EffectOption.Damage] = 5;
        // The fire zone registers with the tracker while it lives and deals 5 per target scan. Its
        // half size of 30 by 15 covers 60 by 30, and it lasts 3 seconds.
        var fireDamage = new AoeEffect_zoneFireDamage(fireZonesTracker);
        fireDamage.AoeEffectInit(fireOptions);
        templates.Add(Aoe.Template.SmallFireExplosion, CreateTemplate(3f, true, new Vector2(30, 15),
            new AoeEffectPrefab(smallFirePrefab), fireDamage));
    }

    private AoeTemplate CreateTemplate(float lifeTime, bool trackingUnits, Vector2 halfSize, params IAoeEffectSubscriber[] effects)
    {
        var options = new AoeOptions<Aoe.TemplateOption>();
        // The lifetime is stored as a TimeSpan, so 3f becomes three seconds.
        options[Aoe.TemplateOption.LifeTime] = TimeSpan.FromSeconds(lifeTime);
        options[Aoe.TemplateOption.TrackingUnits] = trackingUnits;
        options[Aoe.TemplateOption.HalfSize] = halfSize;

        var template = new AoeTemplate();
        template.CreateTemplate(new List<IAoeEffectSubscriber>(effects), options);
        return template;
    }

    public AoeObject Spawn(Aoe.Template template, Vector3 position)
    {
        var zone = new GameObject("aoe_" + template);
        zone.transform.SetParent(transform, false);
        zone.transform.position = position;
        var aoe = zone.AddComponent<AoeObject>();
        // Before Load the table is null and this throws. After Load all three names are present.
        aoe.Init(templates[template]);
        return aoe;
    }
}
