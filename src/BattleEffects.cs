/*
 * Holds the effect prefabs and sprites wired in the scene and exposes each one through a read-only
 * property. Battle code reaches them as GameController.Instance.BattleEffects, as the barrel does
 * for its dust explosion. Nothing here creates, pools or destroys an effect; the callers copy and
 * place them.
 */
using BattleZombies;
using UnityEngine;

/// <summary>
/// The battle's effect prefabs, as the scene wires them.
/// </summary>
public class BattleEffects : MonoBehaviour
{
    /// <summary>
    /// A field left empty in the scene stays null, and its property then returns null to the
    /// caller.
    /// </summary>
    [SerializeField] private ParticleSystem flamethrowerFire;
    /// <summary>
    /// Big spark and witch cry reuse the dust explosion component, so each can point to a different
    /// prefab of that same type.
    /// </summary>
    [SerializeField] private FxDustExplosion fxBigSpark;
    [SerializeField] private FxBuff fxBuff;
    [SerializeField] private FxBulletHit fxBulletHit;
    [SerializeField] private SpriteRenderer fxCrack;
    [SerializeField] private FxCreatureCorpse fxCreatureCorpse;
    [SerializeField] private FxDamageText fxDamageText;
    [SerializeField] private FxDecal fxDecal;
    [SerializeField] private FxDustExplosion fxDustExplosion;
    [SerializeField] private FxLoot fxLoot;
    [SerializeField] private FxLootItem fxLootItem;
    [SerializeField] private FxRain fxRain;
    [SerializeField] private FxReflections fxReflectionsPrefab;
    /// <summary>
    /// This is a plain sprite rather than a component prefab, unlike the decal fields around it.
    /// </summary>
    [SerializeField] private Sprite fxShieldDecal;
    [SerializeField] private FxDecal fxTimeOrderDecal;
    [SerializeField] private FxZombieMegaDamage fxZombieMegaDamagePrefab;
    [SerializeField] private ParticleSystem healParticles;
    [SerializeField] private SpriteRenderer redCrossPrefab;
    [SerializeField] private FxShielderSmoke shielderSmokePrefab;
    [SerializeField] private FxDustExplosion witchCry;

    /// <summary>
    /// Each property only returns its field, so swapping an effect means changing the scene
    /// reference.
    /// </summary>
    public ParticleSystem FlamethrowerFire { get { return flamethrowerFire; } }
    public FxDustExplosion FxBigSpark { get { return fxBigSpark; } }
    public FxBuff FxBuff { get { return fxBuff; } }
    public FxBulletHit FxBulletHit { get { return fxBulletHit; } }
    public SpriteRenderer FxCrack { get { return fxCrack; } }
    public FxCreatureCorpse FxCreatureCorpse { get { return fxCreatureCorpse; } }
    public FxDamageText FxDamageText { get { return fxDamageText; } }
    public FxDecal FxDecal { get { return fxDecal; } }
    /// <summary>
    /// The barrel instantiates this at its own position, unrotated, when it explodes.
    /// </summary>
    public FxDustExplosion FxDustExplosion { get { return fxDustExplosion; } }
    public FxLoot FxLoot { get { return fxLoot; } }
    public FxLootItem FxLootItem { get { return fxLootItem; } }
    public FxRain FxRain { get { return fxRain; } }
    public FxReflections FxReflectionsPrefab { get { return fxReflectionsPrefab; } }
    public Sprite FxShieldDecal { get { return fxShieldDecal; } }
    public FxDecal FxTimeOrderDecal { get { return fxTimeOrderDecal; } }
    public FxZombieMegaDamage FxZombieMegaDamagePrefab { get { return fxZombieMegaDamagePrefab; } }
    public ParticleSystem HealParticles { get { return healParticles; } }
    public SpriteRenderer RedCrossPrefab { get { return redCrossPrefab; } }
    public FxShielderSmoke ShielderSmokePrefab { get { return shielderSmokePrefab; } }
    public FxDustExplosion WitchCry { get { return witchCry; } }
}
