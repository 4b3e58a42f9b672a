/*
 * Drives a sandstorm weather effect made of tinted layers over the battlefield, a sand particle
 * system and timed storm waves. When the mission's weather is Sandstorm, the constructor builds
 * the layers and particles and schedules the first storm at a random cooldown. The caller polls
 * CheckStormStart; once that time passes, StartStorm builds one fixed-update DOTween sequence from
 * a randomly chosen wave variant. Each wave fades the layers in, strengthens the particles, moves
 * a push wall and fades out again. Completion schedules the next storm, and Dispose kills the
 * sequence and destroys the generated materials, sprite and texture.
 */
using DG.Tweening;
using DG.Tweening.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SandEffect : IDisposable
{
    public enum SandStormState
    {
        None,
        Raising,
        Active,
        Disappear
    }
    
    private const int BackgroundSortOrder = -105;
    private const int ForegroundSortOrder = 200;

    private const float LayerVerticalShift = 24;
    private const float MaxOpacity = 0.2f;
    /// <summary>
    /// Depths of the three translucent layers; one material is created per entry, and the Opacity
    /// offsets follow this order.
    /// </summary>
    private readonly List<int> desertLevels = new List<int> { 100, 50, -50 };

    private readonly Color32 effectColor = new Color32(106, 93, 91, 255);
    private readonly List<SpriteRenderer> layers = new List<SpriteRenderer>();
    private Transform container;
    private Shader shader;
    private MissionInfo mission;
    private float opacity;
    private Texture2D texture;
    private Sprite sprite;
    private List<Material> materials = new List<Material>();
    private ParticleSystem sand;
    private Sequence tweenSequence;
    private float stormStartTime;
    private bool isStorm;
    private const float WindRaisingTime = 2f;

    /// <summary>
    /// Starts with an empty handler so raising it needs no null check.
    /// </summary>
    public event Action<bool> WindChanged = a => { };
    
    public SandEffect(Transform container, Shader shader, MissionInfo mission, ParticleSystem sand, int height)
    {
        IsStrongWind = false;
        this.container = container;
        this.shader = shader;
        this.mission = mission;
        this.sand = sand;
        if (mission.WeatherType == MissionInfo.WeatherTypes.Sandstorm)
        {
            SetupNextStormTime();
            InstantiateSandEffect(height);
        }
    }
    
    private float Opacity
    {
        get { return opacity; }
        set
        {
            // Each further layer is 0.05 more opaque. For example, opacity 0.2 gives min/max pairs
            // of 0.2/0.7, 0.25/0.75 and 0.3/0.8. The property names must match those in the
            // shader.
            opacity = Mathf.Clamp01(value);
            float offset = 0;

            foreach (var material in materials)
            {
                material.SetFloat("_MaxAplha", opacity + 0.5f + offset);
                material.SetFloat("_MinAplha", opacity + offset);
                offset += 0.05f;
            }
        }
    }

    public bool IsEnabled => mission.WeatherType == MissionInfo.WeatherTypes.Sandstorm;
    public bool IsStrongWind { get; private set; }

    public static void MoveSmoke(ParticleSystem particles, bool isStrongWind, ref Tween tween, TweenCallback onKill)
    {
        TweenUtils.KillAndNull(ref tween, false);
        // Particle modules are structs that write straight through to the system, so setting
        // velocity.x in the setter changes the live particles.
        var velocity = particles.velocityOverLifetime;
        var minMaxCurve = velocity.x;
        DOGetter<float> getter = null;
        DOSetter<float> setter = null;

        switch (minMaxCurve.mode)
        {
            case ParticleSystemCurveMode.Constant:
                getter = () => minMaxCurve.constant;
                setter = v =>
                {
                    velocity.x = v;
                };
                break;
            // In this mode both bounds get the tweened value, collapsing the random range to one
            // speed.
            case ParticleSystemCurveMode.TwoConstants:
                getter = () => minMaxCurve.constantMin;
                setter = v =>
                {
                    minMaxCurve.constantMin = v;
                    minMaxCurve.constantMax = v;
                    velocity.x = minMaxCurve;
                };
                break;
            default:
                Debug.LogError("Unexpected particles.velocityOverLifetime mode: " + minMaxCurve.mode);
                return;
        }
        // Strong wind drives the horizontal velocity to -200, otherwise to -50, over
        // WindRaisingTime seconds.
        tween = DOTween.To(getter, setter, isStrongWind ? -200 : -50, WindRaisingTime)
            .SetEase(Ease.InOutQuad).OnKill(onKill);
    }

    public void CheckStormStart()
    {
        // Zero means no storm is scheduled. While a storm runs, the stored time stays in the past,
        // so repeated calls reach StartStorm and return on isStorm until completion reschedules
        // it.
        if (stormStartTime > 0 && stormStartTime <= Time.fixedTime)
            StartStorm();
    }
    
    public void Dispose()
    {
        TweenUtils.KillAndNull(ref tweenSequence, false);
        foreach (var material in materials)
        {
            UnityEngine.Object.Destroy(material);
        }
        materials.Clear();
        UnityEngine.Object.Destroy(sprite);
        UnityEngine.Object.Destroy(texture);
    }
    
    private void SetupNextStormTime()
    {
        // Both cooldowns at zero turn storms off for the mission.
        if (mission.SandEffecMinCooldown == 0 && mission.SandEffecMaxCooldown == 0)
        {
            stormStartTime = 0;
            return;
        }
            
        // Example: cooldowns 30 and 60 at fixed time 100 put the next storm between 130 and 160.
        stormStartTime = UnityEngine.Random.Range(mission.SandEffecMinCooldown, mission.SandEffecMaxCooldown) + Time.fixedTime;
    }

    private void StartStorm()
    {
        if (isStorm) return;

        isStorm = true;
        
        TweenUtils.KillAndNull(ref tweenSequence, false);
        tweenSequence = DOTween.Sequence();
        // An empty variant list falls back to variant 0.
        var variant = mission.SandWavesVariants.Count == 0 ? 0 : mission.SandWavesVariants[UnityEngine.Random.Range(0, mission.SandWavesVariants.Count)];
        foreach (var wave in BattleParams.Instance.SandWaveData.GetWaves(variant))
        {
            var duration = wave.Duration;
            PrepareWave(duration, wave.Range);
            tweenSequence.AppendInterval(wave.Delay);
        }

        // With DOTween's default auto-kill, OnKill also runs after completion, clearing isStorm so
        // a later start can build a new sequence.
        tweenSequence
            .OnComplete(() => { SetupNextStormTime(); })
            .OnKill(() =>
            {
                isStorm = false;
                tweenSequence = null;
            });
        // Running in the fixed-update loop matches the Time.fixedTime clock used for scheduling.
        tweenSequence.SetUpdate(UpdateType.Fixed);
        tweenSequence.SetEase(Ease.Linear);
    }

    private void ChangeSound(SandStormState state, float duration)
    {
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.SetSandStormState(state, duration));
    }

    private void PrepareWave(float duration, float range)
    {
        tweenSequence.Append(DOTween.To(() => Opacity, c => Opacity = c, MaxOpacity, WindRaisingTime).OnStart(() =>
        {
            ChangeSound(SandStormState.Raising, WindRaisingTime);

            EnableParticleStorm(true);
        }));
        tweenSequence.AppendCallback(() => { ChangeSound(SandStormState.Active, duration); });
        // The wall is attached when the wave is appended, so every wall of the storm exists from
        // the start; only its move waits in the sequence.
        var wall = FxPushWall.Attach(container, duration, range);
        tweenSequence.Append(wall.transform.DOLocalMoveX(0, 0.8f).OnComplete(() =>
        {
            ChangeSound(SandStormState.Disappear, 2);
            UnityEngine.Object.Destroy(wall.gameObject);
            EnableParticleStorm(false);
        }));

        tweenSequence.AppendInterval(WindRaisingTime);
        tweenSequence.Append(DOTween.To(() => Opacity, c => Opacity = c, 0, WindRaisingTime));
        tweenSequence.AppendCallback(() => { ChangeSound(SandStormState.None, 0); });
    }

    private void EnableParticleStorm(bool enable)
    {
        var velocity = sand.velocityOverLifetime;
        var emission = sand.emission;
        if (enable)
        {
            IsStrongWind = true;
            // Enabling doubles vertical speed and quadruples emission, and disabling divides them
            // back. Calls must therefore come in enable/disable pairs, or the multipliers drift.
            velocity.yMultiplier *= 2;
            emission.rateOverTimeMultiplier *= 4;
        }
        else
        {
            IsStrongWind = false;
            velocity.yMultiplier /= 2;
            emission.rateOverTimeMultiplier /= 4;
        }

        WindChanged(enable);
    }
    
    private void InstantiateSandEffect(int height)
    {
        ClearLayers();
        CreateSprite();
        CreateSandBackgound(height);

        for (var i = 0; i < desertLevels.Count; i++)
        {
            var gameObject = new GameObject(i.ToString());
            gameObject.transform.SetParent(container);
            gameObject.transform.localPosition = Vector3.forward * desertLevels[i];

            // With a 1-pixel sprite at one pixel per unit and a zero pivot, this scale makes each
            // layer 766 units wide and height units tall, anchored at its bottom-left corner.
            var scale = Vector3.one;
            scale.x *= 766;
            scale.y *= height;
            gameObject.transform.localScale = scale;

            var material = new Material(shader);
            material.SetColor("_Color", effectColor);
            materials.Add(material);

            var layer = gameObject.AddComponent<SpriteRenderer>();
            layer.material = material;
            layer.sprite = this.sprite;

            // Only the nearest layer gets the front sorting order; the other two keep the default.
            if (i + 1 == desertLevels.Count)
                layer.sortingOrder = ForegroundSortOrder;

            layers.Add(layer);
        }

        SetupSandParticles(height);
    }

    private void ClearLayers()
    {
        foreach (var layer in layers)
            UnityEngine.Object.Destroy(layer.gameObject);
    }

    private void CreateSprite()
    {
        // The one-pixel sprite is created once and shared by every layer and the background.
        if (texture != null && sprite != null)
            return;

        texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, effectColor);
        texture.Apply();

        sprite = Sprite.Create(texture, new Rect(0f, 0f, 1f, 1f), Vector2.zero, 1f);
    }

    private void CreateSandBackgound(int height)
    {
        var gameObject = new GameObject("Background");
        gameObject.transform.SetParent(container);
        // The background sits behind the layers and uses no generated material, so Opacity does
        // not affect it.
        gameObject.transform.localPosition = Vector3.forward * 500;

        var scale = Vector3.one;
        scale.x *= 766;
        scale.y *= height;

        gameObject.transform.localScale = scale;

        var layer = gameObject.AddComponent<SpriteRenderer>();
        layer.sortingOrder = BackgroundSortOrder;

        layer.sprite = sprite;
    }

    private void SetupSandParticles(int height)
    {
        sand.gameObject.SetActive(true);
        var shape = sand.shape;

        // Example: height 300 gives radius 100 and places the emitter 120 up, at x 766.
        shape.radius = height / 3f;

        var position = Vector3.back * 50;
        position.y = shape.radius * 1.2f;
        position.x = 766;
        sand.gameObject.transform.localPosition = position;

        sand.Play();
    }
    
}
