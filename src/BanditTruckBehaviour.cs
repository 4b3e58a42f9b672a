/*
 * Makes the bandit truck a base: InitTruck sizes it 200 by 1000, gives it fresh hit points and
 * registers it. Each hit plays a sound. Unless the truck is dead or the hit has no dealer, it
 * takes the damage (not while immortal bases are on), blinks and shows the number. The killing hit
 * unregisters it, raises base destroyed and runs a 1.6 second explosion before ExplosionsFinished.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The bandit truck as the right team's base: it takes hits and, destroyed, explodes.
/// </summary>
public class BanditTruckBehaviour : CommonBaseBehaviour
{
    private const float TruckWidth = 200f;
    private const float TruckDepth = 1000f;
    private const float ExplosionTime = 1.6f;

    public event Action ExplosionsFinished = () => { };

    [SerializeField] private GameObject explosionOnDeath;

    public override CreatureTemplate.CreatureType CreatureType { get { return CreatureTemplate.CreatureType.z_base; } }

    public void InitTruck(UnitTeam team, int hp)
    {
        Init(team);
        Width = TruckWidth;
        Depth = TruckDepth;
        HealthPoints = new HealthPoints(hp);
        HealthBar.Init(HealthPoints, true, false);
        InitSounds();
        InitMasksTween();
        Type = UnitType.Base;
        GameController.Instance.UnitRegister.RegisterUnit(this);
    }

    public override bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
    {
        // The sound plays even for hits that are ignored just below.
        PlayBarricadeAttackedSound();
        if (IsDead || dealer == null)
            return false;

        base.Attacked(dealer, damage, dmgType, dmgDirX, options);
        if (!Settings.Instance.LocalSave.IsImmortalBasesOn)
            HealthPoints.Subtract(damage, options.TryGet(AttackOption.DamagePastShield, false));

        DoBlinkOnHit();
        SpawnDamageTextOnHit(dealer.XYZ, damage);
        // Only the hit that empties the hit points goes on, so destruction runs once; later hits
        // stop at the IsDead check above.
        if (!IsDead)
            return false;

        GameController.Instance.UnitRegister.UnregisterUnit(this);
        RaiseBaseDestroyed();
        StartCoroutine(CoDeathExplosion());
        return true;
    }

    private IEnumerator CoDeathExplosion()
    {
        PlayBarricadeExplosionSound();
        explosionOnDeath.SetActive(true);
        // Counts physics time, so the explosion lasts longer in slow motion and does not advance
        // while time is stopped.
        float endTime = Time.fixedTime + ExplosionTime;
        while (Time.fixedTime < endTime)
            yield return WaitFor.FixedUpdate;

        explosionOnDeath.SetActive(false);
        ExplosionsFinished();
    }
}
