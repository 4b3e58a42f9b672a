/*
 * Builds the ranged area's prefab assets with blank sprites and short animation clips, wiring each
 * part into its behaviour's serialized fields by field name. WithSprite makes a prefab object
 * whose blank sprite shares its name and size, and Clip makes a clip whose event times all call
 * EffectObjects.AnimationEventFunction. Turret and Medkit assemble several parts under one root;
 * the turret reuses FxBlackSmokePrefab as its overheat smoke and SoundObjects for its shot sounds.
 * UnitPrefabs.Register wraps the turret and the medkit as unit data for its bundle.
 */
using UnityEngine;
using UnityEngine.UI;
using static SceneObjects;

/// <summary>
/// The ranged area's prefabs, with blank art: the bullet, its hit spark, the damage text, the
/// black smoke, and the turret and medkit items (for the "battleunits" bundle).
/// </summary>
public static class RangedObjects
{
    public static Bullet BulletPrefab()
    {
        // The bullet's blank sprite is 8 by 2, named "bullet" like its object.
        return WithSprite("bullet", 8, 2).AddComponent<Bullet>();
    }

    public static FxBulletHit FxBulletHitPrefab()
    {
        return WithSprite("fx_bullet_hit", 10, 10).AddComponent<FxBulletHit>();
    }

    public static FxDamageText FxDamageTextPrefab()
    {
        GameObject go = Prefabs.Create("fx_damage_text");
        var text = go.AddComponent<Text>();
        var fx = go.AddComponent<FxDamageText>();
        // The Text sits on the same object as FxDamageText and is handed to it as its "text"
        // field.
        SerializedFields.Set(fx, "text", text);
        return fx;
    }

    public static FxBlackSmoke FxBlackSmokePrefab()
    {
        GameObject go = Prefabs.Create("fx_black_smoke");
        var particles = go.AddComponent<ParticleSystem>();
        var main = particles.main;
        // Particles start black at 0.6 alpha and live one second each.
        main.startColor = new Color(0f, 0f, 0f, 0.6f);
        main.startLifetime = 1f;
        var smoke = go.AddComponent<FxBlackSmoke>();
        SerializedFields.Set(smoke, "particles", particles);
        return smoke;
    }

    /// <summary>
    /// The turret: its animator's Fire clip has the shot's event; the collider is off until it has
    /// spawned.
    /// </summary>
    public static GameObject Turret()
    {
        GameObject root = Prefabs.Create("item_turret");
        var collider = root.AddComponent<BoxCollider>();
        // The collider's 50 by 60 face matches the turret sprite made below.
        collider.size = new Vector3(50, 60, 20);
        collider.enabled = false;

        GameObject sprite = WithSprite("Animator", 50, 60);
        sprite.transform.SetParent(root.transform, false);
        var animator = sprite.AddComponent<Animator>();
        // Of the six clips only Fire has an event, at 0.1 of its 0.2 seconds; the other five only
        // have lengths.
        animator.runtimeAnimatorController = new RuntimeAnimatorController(
            Clip("Spawn", 0.6f), Clip("Idle", 0.5f), Clip("Aim", 0.4f), Clip("Fire", 0.2f, 0.1f),
            Clip("Death", 0.8f), Clip("Suicide", 0.8f));
        // The handler sits on the animator's own object, which is where Unity delivers a clip's
        // events.
        var events = sprite.AddComponent<AnimationEventHandler>();

        GameObject overheat = WithSprite("Overheat", 50, 60);
        overheat.transform.SetParent(root.transform, false);
        // Orange with zero alpha, so the overheat tint is fully transparent until its alpha is
        // raised.
        overheat.GetComponent<SpriteRenderer>().color = new Color(1f, 0.3f, 0f, 0f);

        // The smoke prefab is made on its own and then moved under the turret root, 40 up and
        // -0.01 in z.
        FxBlackSmoke smoke = FxBlackSmokePrefab();
        smoke.transform.SetParent(root.transform, false);
        smoke.transform.localPosition = new Vector3(0, 40, -0.01f);

        var healthBar = PrefabChild(root, "HealthBar").AddComponent<FxHealthBar>();
        var turret = root.AddComponent<TurretBehaviour>();
        SerializedFields.Set(turret, "healthBar", healthBar);
        SerializedFields.Set(turret, "animator", animator);
        SerializedFields.Set(turret, "boxCollider", collider);
        SerializedFields.Set(turret, "animationEventHandler", events);
        SerializedFields.Set(turret, "overheatSprite", overheat.GetComponent<SpriteRenderer>());
        SerializedFields.Set(turret, "overheatSmoke", smoke);
        // The shot sounds are built under the turret's root transform.
        SerializedFields.Set(turret, "shootSoundList", SoundObjects.TurretShots(root.transform));
        // Both leftover sprites are 50 by 20, lower than the 50 by 60 live turret.
        SerializedFields.Set(turret, "afterDeath", Sprite.Blank("turret_after_death", 50, 20));
        SerializedFields.Set(turret, "afterSuicide", Sprite.Blank("turret_after_suicide", 50, 20));
        return root;
    }

    /// <summary>
    /// The medkit: the drop animation (off until the kit is dropped) tells when it has landed; the
    /// heal pulse is an inactive child that the kit copies for each pulse.
    /// </summary>
    public static GameObject Medkit()
    {
        GameObject root = Prefabs.Create("item_medkit");

        GameObject container = PrefabChild(root, "SpriteContainer");
        // The offset component on the container is what the medkit receives as its
        // "spriteContainer" field.
        var offset = container.AddComponent<ApplySpriteOffsetY>();
        GameObject sprite = WithSprite("Animator", 30, 20);
        sprite.transform.SetParent(container.transform, false);
        var startAnimation = sprite.AddComponent<Animator>();
        // The clip's single event fires at 0.5 of its 0.6 seconds.
        startAnimation.runtimeAnimatorController = new RuntimeAnimatorController(Clip("medkit_start", 0.6f, 0.5f));
        startAnimation.enabled = false;
        sprite.AddComponent<AnimationEventHandler>();

        // The pulse and the green zone are both 210 by 60, much wider than the 30 by 20 kit
        // sprite.
        GameObject pulse = WithSprite("HealExplosion", 210, 60);
        pulse.transform.SetParent(root.transform, false);
        var pulseAnimator = pulse.AddComponent<Animator>();
        pulseAnimator.runtimeAnimatorController = new RuntimeAnimatorController(Clip("heal_explosion", 0.5f));
        var explosion = pulse.AddComponent<HealExplosion>();
        SerializedFields.Set(explosion, "animator", pulseAnimator);
        // Deactivated only after its animator has been wired into HealExplosion.
        pulse.SetActive(false);

        GameObject zone = WithSprite("GreenZone", 210, 60);
        zone.transform.SetParent(root.transform, false);
        // Green at 0.4 alpha, and hidden like the pulse.
        zone.GetComponent<SpriteRenderer>().color = new Color(0f, 1f, 0f, 0.4f);
        zone.SetActive(false);

        var medkit = root.AddComponent<MedkitBehaviour>();
        SerializedFields.Set(medkit, "startAnimation", startAnimation);
        SerializedFields.Set(medkit, "explosion", explosion);
        SerializedFields.Set(medkit, "spriteContainer", offset);
        SerializedFields.Set(medkit, "greenZone", zone.GetComponent<SpriteRenderer>());
        return root;
    }

    private static GameObject WithSprite(string name, int width, int height)
    {
        GameObject go = Prefabs.Create(name);
        go.AddComponent<SpriteRenderer>().sprite = Sprite.Blank(name, width, height);
        return go;
    }

    /// <summary>
    /// Each given time becomes one event calling the shared animation event function; with no times
    /// the clip has no events.
    /// </summary>
    private static AnimationClip Clip(string name, float length, params float[] eventTimes)
    {
        var clip = new AnimationClip(name, length);
        foreach (float time in eventTimes)
        {
            clip.AddEvent(new AnimationEvent { functionName = EffectObjects.AnimationEventFunction, time = time });
        }
        return clip;
    }
}
