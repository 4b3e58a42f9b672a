/*
 * Tracks units poisoned by explosions. It listens to the unit register's attack events to start or
 * restart a poisoning. It listens to the game controller's fixed update to deal one tick per
 * second through AttackManager. Dispose must be called to remove both subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Poison: a unit hit by the explosion of a poisoner (IPoisonExplosionApplyer) takes the
/// poisoner's PoisonDamage once a second for PoisonSeconds; a new hit starts the time again.
/// </summary>
public class PoisonManager
{
    public const int PoisonSeconds = 3;

    private class Poisoning
    {
        public ICommonBehaviour Dealer;
        public int Damage;
        public int TicksLeft;
        public float NextTime;
    }

    private readonly UnitRegister unitRegister;
    /// <summary>
    /// Holds at most one poisoning per unit, keyed by the unit.
    /// </summary>
    private readonly Dictionary<ICommonBehaviour, Poisoning> poisoned = new Dictionary<ICommonBehaviour, Poisoning>();

    public PoisonManager(UnitRegister unitRegister)
    {
        this.unitRegister = unitRegister;
        unitRegister.UnitWasAttacked += OnUnitWasAttacked;
        GameController.Instance.FixedUpdateEvent += OnFixedUpdate;
    }

    public bool IsPoisoned(ICommonBehaviour unit)
    {
        return poisoned.ContainsKey(unit);
    }

    public void Dispose()
    {
        unitRegister.UnitWasAttacked -= OnUnitWasAttacked;
        GameController.Instance.FixedUpdateEvent -= OnFixedUpdate;
    }

    private void OnUnitWasAttacked(ICommonBehaviour dealer, ICommonBehaviour attacked, int damage, DamageType type,
                                   int dirX, AttackOptions options)
    {
        var poisoner = dealer as IPoisonExplosionApplyer;
        // Only explosion damage from a dealer that implements IPoisonExplosionApplyer poisons a
        // living unit.
        if (poisoner == null || type != DamageType.Explosion || attacked.IsDead)
            return;

        // A new hit replaces any earlier poisoning of the unit, resetting the dealer, the damage
        // and the three ticks. The first tick comes one fixed-time second after the hit.
        poisoned[attacked] = new Poisoning
        {
            Dealer = dealer,
            Damage = poisoner.PoisonDamage,
            TicksLeft = PoisonSeconds,
            NextTime = Time.fixedTime + 1
        };
    }

    private void OnFixedUpdate()
    {
        // The loop walks a copy because entries are removed while it runs.
        foreach (var pair in new List<KeyValuePair<ICommonBehaviour, Poisoning>>(poisoned))
        {
            ICommonBehaviour unit = pair.Key;
            Poisoning poisoning = pair.Value;
            if (unit.IsDead)
            {
                // A unit that has died loses its poisoning without a final tick.
                poisoned.Remove(unit);
                continue;
            }

            if (Time.fixedTime < poisoning.NextTime)
                continue;

            // Stepping from the last due time, instead of from now, keeps the ticks on a
            // one-second grid.
            poisoning.NextTime += 1;
            // With a hit at fixedTime 10, ticks land at 11, 12 and 13. At 13 the count reaches 0
            // and the entry is removed, but that last tick still deals damage below.
            if (--poisoning.TicksLeft <= 0)
                poisoned.Remove(unit);
            var target = unit as CommonUnitBehaviour;
            if (target != null && target.BattleUnit != null)
                SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PoisonDamage(target.BattleUnit.AudioSource));
            // Ticks deal Common damage, so they fail the Explosion check in OnUnitWasAttacked and
            // never restart the poisoning.
            AttackManager.DoAttack(poisoning.Dealer, unit, poisoning.Damage, DamageType.Common, 0);
        }
    }
}
