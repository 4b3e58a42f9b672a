using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A still object of a team that can be attacked: the bus, the barricade, the bandit truck, the
/// turret.
/// </summary>
public abstract class CommonBaseBehaviour : CommonBehaviour, ICommonBehaviour
{
    private const int HitAudioSourcesCount = 3;
    private const float BlinkTime = 0.08f;

    public event Action BaseDestroyed = () => { };

    [SerializeField] private FxHealthBar healthBar;

    private List<AudioSource> hitAudioSources;
    private List<SpriteRenderer> masks;
    private Sequence blinkTween;

    public abstract CreatureTemplate.CreatureType CreatureType { get; }

    public HealthPoints HealthPoints { get; protected set; }

    public CreatureInstance Creature { get; protected set; }

    public AudioSource AudioSource { get; protected set; }

    public bool IsDead { get { return HealthPoints != null && HealthPoints.Current <= 0; } }

    protected virtual void Awake()
    {
        HealthBar = healthBar;
    }

    public float GetResist(DamageType damageType)
    {
        return 0f;
    }

    /// <summary>
    /// Tells the register of the hit; health is left to each base.
    /// </summary>
    public virtual bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
    {
        GameController.Instance.UnitRegister.RaiseUnitWasAttacked(dealer, this, damage, dmgType, dmgDirX, options);
        return false;
    }

    /// <summary>
    /// The plain hit: health falls by the damage, the base blinks and shows the damage. True when
    /// the hit was fatal.
    /// </summary>
    protected bool CommonAttacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
    {
        if (IsDead)
            return false;

        HealthPoints.Subtract(damage, options.TryGet(AttackOption.DamagePastShield, false));
        DoBlinkOnHit();
        SpawnDamageTextOnHit(XYZ, damage);
        if (IsDead)
        {
            GameController.Instance.UnitRegister.UnregisterUnit(this);
            return true;
        }
        return false;
    }

    protected void RaiseBaseDestroyed()
    {
        BaseDestroyed();
    }

    protected void InitSounds()
    {
        hitAudioSources = new List<AudioSource>();
        for (int i = 0; i < HitAudioSourcesCount; i++)
        {
            var source = gameObject.AddComponent<AudioSource>();
            SoundManager.Instance.SetBattleMixerGroupToSource(source);
            hitAudioSources.Add(source);
        }
        AudioSource = hitAudioSources[0];
    }

    protected void PlayBarricadeAttackedSound()
    {
        if (hitAudioSources != null)
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.BarricadeAttacked(hitAudioSources));
    }

    protected void PlayBarricadeExplosionSound()
    {
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayBaseExplosion(AudioSource));
    }

    /// <summary>
    /// The masks are the white copies of the base's sprites (children named "*Mask" or
    /// "*_mask"); they stay clear until a hit blinks them.
    /// </summary>
    protected void InitMasksTween()
    {
        masks = new List<SpriteRenderer>();
        foreach (var sprite in GetComponentsInChildren<SpriteRenderer>(true))
        {
            if (sprite.name.EndsWith("Mask", StringComparison.OrdinalIgnoreCase))
            {
                sprite.SetAlpha(0f);
                masks.Add(sprite);
            }
        }
    }

    protected void DoBlinkOnHit()
    {
        if (masks == null || masks.Count == 0)
            return;

        TweenUtils.KillAndNull(ref blinkTween);
        blinkTween = DOTween.Sequence();
        foreach (var mask in masks)
        {
            blinkTween.Insert(0f, DOTween.ToAlpha(() => mask.color, c => mask.color = c, 1f, BlinkTime));
            blinkTween.Insert(BlinkTime, DOTween.ToAlpha(() => mask.color, c => mask.color = c, 0f, BlinkTime));
        }
        blinkTween.OnKill(() => blinkTween = null);
    }

    protected void SpawnSparkOnHit(Vector3 position)
    {
        Instantiate(GameController.Instance.BattleEffects.FxBigSpark, position, Quaternion.identity);
    }

    protected void SpawnDamageTextOnHit(Vector3 position, int damage)
    {
        var text = Instantiate(GameController.Instance.BattleEffects.FxDamageText, GameController.Instance.EffectsParent, false);
        text.transform.position = position;
        text.Init(damage.ToString(), false);
    }
}
