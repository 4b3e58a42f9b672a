using UnityEngine;

/// <summary>
/// Burns the units standing in the zone at each target scan, and lets the fire tracker know of the
/// zone while it lives.
/// </summary>
public class AoeEffect_zoneFireDamage : AoeEffectEvents
{
    private FireZonesTracker fireZonesTracker;

    public AoeEffect_zoneFireDamage(FireZonesTracker fireZonesTracker)
    {
        this.fireZonesTracker = fireZonesTracker;
    }

    protected override void OnInit(AoeObject aoe)
    {
        fireZonesTracker.AddZone(aoe);
    }

    protected override void OnDestroy(AoeObject aoe)
    {
        fireZonesTracker.RemoveZone(aoe);
    }

    protected override void OnTargetsUpdated(AoeObject aoe, bool firstTime)
    {
        int damage;
        Options.TryGetOption(Aoe.EffectOption.Damage, out damage, 0);

        foreach (ICommonBehaviour unit in aoe.TargetsInArea)
        {
            if (unit.IsDead || !(unit is CommonUnitBehaviour)) { continue; }

            int dirX = unit.XZ.x < aoe.XYZ.x ? -1 : 1;
            AttackManager.DoAttack(null, unit, damage, DamageType.Explosion, dirX);
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayFireDamage(unit));
        }
    }
}
