/*
 * Builds the battle's effect prefabs and system objects with blank art, mostly through private
 * helpers. Prefab creates a named prefab and adds components by type, and Dust adds an
 * FxDustExplosion with a lifetime. WithSprite and WithChildSprite put a SpriteRenderer on a child
 * named "sprite", and Clip makes simple clips whose events call AnimationEventFunction. The Create
 * methods attach their object under a given parent, while the other public methods return prefabs;
 * every link is written by field name through SerializedFields.Set. Register adds one asset to
 * Resources and has to run before anything loads that path.
 */
using BattleZombies;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneObjects;

/// <summary>
/// The battle's effects and systems objects, with blank art: the effect and explosion prefabs, the
/// area-effect storage, the action drops (barrel, spec-ops flare), the boost panel, the loot, the
/// extra car and the lights.
/// </summary>
public static class EffectObjects
{
    /// <summary>
    /// Every event Clip adds calls this name; BasePrefabs.Explosions writes the same name as a
    /// literal.
    /// </summary>
    public const string AnimationEventFunction = "OnAnimationEvent";

    /// <summary>
    /// Assets that the game loads from Resources.
    /// </summary>
    public static void Register()
    {
        // Key is "Lights/" followed by the string form of LightsStorage.Color.LightBlue; the
        // prefab itself is named light_LightBlue.
        Resources.Register("Lights/" + LightsStorage.Color.LightBlue, RotatingLight("light_LightBlue"));
    }

    public static BattleEffects CreateBattleEffects(Transform parent)
    {
        var effects = SceneObjects.Create("BattleEffects", parent).AddComponent<BattleEffects>();
        SerializedFields.Set(effects, "flamethrowerFire", Prefab("fx_flamethrower_fire").AddComponent<ParticleSystem>());
        // Dust lifetimes set in this method: big spark 0.3, dust explosion 0.5, mega damage and
        // witch cry 1.
        SerializedFields.Set(effects, "fxBigSpark", Dust("fx_big_spark", 0.3f));
        SerializedFields.Set(effects, "fxBuff", WithSprite<FxBuff>("fx_buff", "icon"));
        SerializedFields.Set(effects, "fxBulletHit", RangedObjects.FxBulletHitPrefab());
        SerializedFields.Set(effects, "fxCrack", Prefab("fx_crack").AddComponent<SpriteRenderer>());
        SerializedFields.Set(effects, "fxCreatureCorpse", WithSprite<FxCreatureCorpse>("corpse", "sprite"));
        SerializedFields.Set(effects, "fxDamageText", RangedObjects.FxDamageTextPrefab());
        SerializedFields.Set(effects, "fxDecal", WithSprite<FxDecal>("decal", "spriteRenderer"));
        // A second FxDecal prefab, built like fxDecal except that its timeOrdered field is true.
        FxDecal timeOrderDecal = WithSprite<FxDecal>("time_order_decal", "spriteRenderer");
        SerializedFields.Set(timeOrderDecal, "timeOrdered", true);
        SerializedFields.Set(effects, "fxTimeOrderDecal", timeOrderDecal);
        SerializedFields.Set(effects, "fxDustExplosion", Dust("fx_dust_explosion", 0.5f));
        SerializedFields.Set(effects, "fxLoot", Prefab("loot").AddComponent<FxLoot>());
        SerializedFields.Set(effects, "fxLootItem", WithSprite<FxLootItem>("loot_item", "sprite"));
        SerializedFields.Set(effects, "fxRain", BackdropObjects.FxRainPrefab());
        SerializedFields.Set(effects, "fxReflectionsPrefab", BackdropObjects.FxReflectionsPrefab());
        // Unlike the other fields, fxShieldDecal receives a 40x20 Sprite, not a prefab component.
        SerializedFields.Set(effects, "fxShieldDecal", Sprite.Blank("shield_decal", 40, 20));
        // The mega-damage prefab carries both FxDustExplosion (lifetime 1) and FxZombieMegaDamage
        // on one object; the field gets the latter.
        SerializedFields.Set(effects, "fxZombieMegaDamagePrefab", Dust("fx_zombie_mega_damage", 1f).gameObject.AddComponent<FxZombieMegaDamage>());
        SerializedFields.Set(effects, "healParticles", Prefab("fx_heal_particles").AddComponent<ParticleSystem>());
        SerializedFields.Set(effects, "redCrossPrefab", Prefab("red_cross").AddComponent<SpriteRenderer>());
        SerializedFields.Set(effects, "shielderSmokePrefab", WithSprite<FxShielderSmoke>("fx_shielder_smoke", "sprite"));
        FxDustExplosion witchCry = Dust("fx_witch_cry", 1f);
        // Deactivated before it is stored, unlike the other effect prefabs here.
        witchCry.gameObject.SetActive(false);
        SerializedFields.Set(effects, "witchCry", witchCry);
        return effects;
    }

    public static Explosions CreateExplosions(Transform parent)
    {
        var explosions = SceneObjects.Create("Explosions", parent).AddComponent<Explosions>();
        // The box-collider and damage explosions are dust prefabs with lifetime 1, each with its
        // own component on the same object. The other three are plain dust with lifetime 0.5.
        SerializedFields.Set(explosions, "boxColliderExplosion", Dust("fx_box_collider_explosion", 1f).gameObject.AddComponent<BoxColliderExplosion>());
        SerializedFields.Set(explosions, "damageExplosion", Dust("fx_damage_explosion", 1f).gameObject.AddComponent<DamageExplosion>());
        SerializedFields.Set(explosions, "alienDeathExplosion", Dust("fx_alien_death_explosion", 0.5f));
        SerializedFields.Set(explosions, "bloodExplosion", Dust("fx_blood_explosion", 0.5f));
        SerializedFields.Set(explosions, "smallDeathExplosion", Dust("fx_small_death_explosion", 0.5f));
        return explosions;
    }

    public static AoeStorage_Templates AoeTemplatesPrefab()
    {
        var storage = Prefab("AoeTemplates").AddComponent<AoeStorage_Templates>();
        // Both templates are bare prefabs with a SpriteRenderer, stored as GameObjects.
        SerializedFields.Set(storage, "dustPrefab", Prefab("fx_aoe_dust", typeof(SpriteRenderer)));
        SerializedFields.Set(storage, "smallFirePrefab", Prefab("fx_small_fire", typeof(SpriteRenderer)));
        return storage;
    }

    /// <summary>
    /// The drops that the hire of an action brings: the spec-ops flare, named after the unit.
    /// </summary>
    public static PrefabsHolder ActionDrops()
    {
        var holder = ScriptableObject.CreateInstance<PrefabsHolder>();
        // The list has one entry, the spec-ops drop's GameObject; BarrelDrop is built separately.
        SerializedFields.Set(holder, "prefabs", new List<GameObject> { SpecOpsDrop().gameObject });
        return holder;
    }

    public static BuffPanel_v2 CreateBuffPanel(Transform canvas)
    {
        GameObject panel = SceneObjects.Create("BuffPanel", canvas, typeof(RectTransform));
        var buffPanel = panel.AddComponent<BuffPanel_v2>();
        // Each button object is named by its BuffManager.Type value's string, e.g. "EnhancedTeam",
        // and has an Image and a Button.
        SerializedFields.Set(buffPanel, "enhancedTeamButton", Button(panel.transform, BuffManager.Type.EnhancedTeam));
        SerializedFields.Set(buffPanel, "improvedGeneratorButton", Button(panel.transform, BuffManager.Type.ImprovedGenerator));
        SerializedFields.Set(buffPanel, "energyDrinkButton", Button(panel.transform, BuffManager.Type.EnergyDrink));
        return buffPanel;
    }

    public static BattleLoot CreateBattleLoot(Transform parent)
    {
        return SceneObjects.Create("BattleLoot", parent).AddComponent<BattleLoot>();
    }

    public static ExtraCarsManager CreateExtraCarsManager(Transform parent)
    {
        var manager = SceneObjects.Create("ExtraCarsManager", parent).AddComponent<ExtraCarsManager>();
        var cars = ScriptableObject.CreateInstance<PrefabsHolder>();
        SerializedFields.Set(cars, "prefabs", new List<GameObject> { Van() });
        SerializedFields.Set(manager, "extraCarsPrefab", cars);
        return manager;
    }

    /// <summary>
    /// The Psy's blast wave, one of the z_psy unit data's prefabs.
    /// </summary>
    public static GameObject PsyDisplacementExplosion()
    {
        GameObject prefab = Prefab("FxPsyDisplacementExplosion", typeof(SpriteRenderer));
        // The sprite renderer and FxPsyDisplacementExplosion sit on the same root object.
        prefab.AddComponent<FxPsyDisplacementExplosion>();
        return prefab;
    }

    /// <summary>
    /// The red barrel falling from the sky, the item_red_barrel unit data's prefab: the drop clip's
    /// first event is the impact, the second lands the barrel.
    /// </summary>
    public static GameObject BarrelDrop()
    {
        // The prefab's name and the barrelType string are both the item_red_barrel value's string
        // form, so they stay equal.
        GameObject prefab = Prefab(CreatureTemplate.CreatureType.item_red_barrel.ToString(), typeof(SpriteRenderer));
        var animator = prefab.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController(
            Clip("item_red_barrel_drop", 1f, false, 0.4f, 0.8f));
        var handler = prefab.AddComponent<AnimationEventHandler>();
        var drop = prefab.AddComponent<BarrelDrop>();
        SerializedFields.Set(drop, "barrelType", CreatureTemplate.CreatureType.item_red_barrel.ToString());
        SerializedFields.Set(drop, "animator", animator);
        SerializedFields.Set(drop, "animationHandler", handler);
        // The landed barrel is a separate "red_barrel" prefab with a child sprite and
        // BarrelBehaviour.
        SerializedFields.Set(drop, "barrelInstance", WithChildSprite(Prefab("red_barrel")).AddComponent<BarrelBehaviour>());
        return prefab;
    }

    private static SpecOpsDrop SpecOpsDrop()
    {
        // Named by the h_specops value's string form, the same creature type stored below in
        // unitID.
        GameObject prefab = Prefab(CreatureTemplate.CreatureType.h_specops.ToString());
        GameObject flare = PrefabChild(prefab, "flare");
        var flareAnimator = flare.AddComponent<Animator>();
        var flareController = new RuntimeAnimatorController(
            Clip("Spawn", 0.5f, false), Clip("Idle", 3f, false), Clip("Disappear", 0.5f, false));
        // Chains Spawn (0.5 s) to Idle (3 s) to Disappear (0.5 s), and nothing follows Disappear.
        // The controller is assigned to the animator only after both links are set.
        flareController.SetNext("Spawn", "Idle");
        flareController.SetNext("Idle", "Disappear");
        flareAnimator.runtimeAnimatorController = flareController;
        GameObject spawn = PrefabChild(prefab, "spawn");
        // The spawn child starts inactive and FadingBattleFx starts disabled; the spawn child's
        // animator and the fading component are both handed to the drop through its fields.
        spawn.SetActive(false);
        GameObject light = PrefabChild(prefab, "light");
        GameObject smokeHolder = PrefabChild(prefab, "smoke");

        var drop = prefab.AddComponent<SpecOpsDrop>();
        var fading = prefab.AddComponent<FadingBattleFx>();
        fading.enabled = false;
        SerializedFields.Set(drop, "flareAnimator", flareAnimator);
        SerializedFields.Set(drop, "flareSprite", flare.AddComponent<SpriteRenderer>());
        SerializedFields.Set(drop, "spawnAnimator", spawn.AddComponent<Animator>());
        SerializedFields.Set(drop, "unitID", CreatureTemplate.CreatureType.h_specops);
        SerializedFields.Set(drop, "spawnDelay", 1f);
        SerializedFields.Set(drop, "fadingComponent", fading);
        SerializedFields.Set(drop, "smokePrefab", RangedObjects.FxBlackSmokePrefab());
        SerializedFields.Set(drop, "smokeHolder", smokeHolder.transform);
        SerializedFields.Set(drop, "lightAnimator", light.AddComponent<Animator>());
        return drop;
    }

    /// <summary>
    /// The extra car; a mission object too.
    /// </summary>
    public static GameObject Van()
    {
        GameObject prefab = WithChildSprite(Prefab("van"));
        var animator = prefab.AddComponent<Animator>();
        var controller = new RuntimeAnimatorController(
            Clip("closed", 1f, true), Clip("open", 0.5f, false), Clip("opened", 1f, true));
        // Only open is given a next clip, the looping opened; closed loops and has no next clip
        // set.
        controller.SetNext("open", "opened");
        animator.runtimeAnimatorController = controller;
        var van = prefab.AddComponent<Van>();
        SerializedFields.Set(van, "animator", animator);
        return prefab;
    }

    private static GameObject RotatingLight(string name)
    {
        GameObject prefab = Prefab(name);
        var light = prefab.AddComponent<FxRotatingLight>();
        // The renderer sits on the same object as FxRotatingLight.
        SerializedFields.Set(light, "sprite", prefab.AddComponent<SpriteRenderer>());
        return prefab;
    }

    private static Button Button(Transform panel, BuffManager.Type type)
    {
        // The button object is named by the type's string form and gets an Image before the Button
        // is added.
        GameObject button = SceneObjects.Create(type.ToString(), panel, typeof(RectTransform), typeof(Image));
        return button.AddComponent<Button>();
    }

    private static FxDustExplosion Dust(string name, float lifeTime)
    {
        // Puts FxDustExplosion on a new prefab with a SpriteRenderer and sets its lifeTime field
        // to the given value.
        var dust = Prefab(name, typeof(SpriteRenderer)).AddComponent<FxDustExplosion>();
        SerializedFields.Set(dust, "lifeTime", lifeTime);
        return dust;
    }

    /// <summary>
    /// A prefab whose component T shows a sprite of a child object, set into T's field spriteField.
    /// </summary>
    private static T WithSprite<T>(string name, string spriteField) where T : MonoBehaviour
    {
        // The child is named "sprite" whatever spriteField is; only the field name varies, e.g.
        // "spriteRenderer" for FxDecal and "sprite" for FxCreatureCorpse.
        GameObject prefab = Prefab(name);
        var component = prefab.AddComponent<T>();
        SerializedFields.Set(component, spriteField, PrefabChild(prefab, "sprite").AddComponent<SpriteRenderer>());
        return component;
    }

    private static GameObject WithChildSprite(GameObject prefab)
    {
        // Adds a "sprite" child with a SpriteRenderer and returns the same prefab, so calls can
        // wrap Prefab(...) directly.
        PrefabChild(prefab, "sprite").AddComponent<SpriteRenderer>();
        return prefab;
    }

    private static GameObject Prefab(string name, params Type[] components)
    {
        GameObject prefab = Prefabs.Create(name);
        foreach (Type component in components)
            prefab.AddComponent(component);
        return prefab;
    }

    /// <summary>
    /// A placeholder clip; each time given is an animation event calling AnimationEventFunction.
    /// </summary>
    private static AnimationClip Clip(string name, float length, bool loop, params float[] eventTimes)
    {
        // Example: Clip("item_red_barrel_drop", 1f, false, 0.4f, 0.8f) gives a 1 s one-shot clip
        // with two events; with no times, the clip has no events.
        var clip = new AnimationClip(name, length, loop);
        foreach (float time in eventTimes)
            clip.AddEvent(new AnimationEvent { functionName = AnimationEventFunction, time = time });
        return clip;
    }
}
