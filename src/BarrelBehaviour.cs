/*
 * A barrel takes its hit points and explosion damage from the battle item upgrade levels and
 * registers itself on Init. When a hit kills it, it plays the explosion sound and dust effect and
 * attacks each living enemy within the radius. Zombie kills raise the barrel event, and the barrel
 * is then destroyed.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The red barrel: a left-team object that zombies attack. When it is destroyed it explodes and burns
/// the enemies around it.
/// </summary>
public class BarrelBehaviour : CommonBaseBehaviour
{
    [SerializeField] private Vector2 size = new Vector2(24, 12);
    [SerializeField] private float explosionRadius = 50f;

    public bool IsBuffObject { get; set; }

    public override CreatureTemplate.CreatureType CreatureType
    {
        get { return CreatureTemplate.CreatureType.item_red_barrel; }
    }

    protected override void Awake()
    {
        base.Awake();
        Width = size.x;
        Depth = size.y;
    }

    public override void Init(UnitTeam team)
    {
        base.Init(team);
        Type = UnitType.Support;
        Creature = new CreatureInstance(UnitsManager.Instance.GetCreature(CreatureType));
        // The stored value is a float and is truncated: 49.9 gives 49 hit points.
        int hp = (int)BattleItemUpgradeManager.Instance.GetParameterValue(CreatureType, BattleItemUpgradeManager.UpgradeType.StatHp);
        HealthPoints = new HealthPoints(hp);
        InitSounds();
        GameController.Instance.UnitRegister.RegisterUnit(this);
    }

    public override bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
    {
        bool killed = CommonAttacked(dealer, damage, dmgType, dmgDirX, options);
        if (killed)
        {
            Explode();
        }
        return killed;
    }

    private void Explode()
    {
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.BarrelExplosion());
        Instantiate(GameController.Instance.BattleEffects.FxDustExplosion, XYZ, Quaternion.identity);

        int damage = (int)BattleItemUpgradeManager.Instance.GetParameterValue(CreatureType, BattleItemUpgradeManager.UpgradeType.StatDamage);
        // ToList copies the enemies first, so the loop walks a fixed list even if attacks change
        // the register.
        var targets = GameController.Instance.UnitRegister.GetUnitsForOtherTeam(Team).ToList();
        foreach (ICommonBehaviour target in targets)
        {
            // Distance is measured on the ground plane: a target 30 across and 40 deep is 50 away
            // and is still hit at the default radius of 50.
            if (target.IsDead || Vector2.Distance(XZ, target.XZ) > explosionRadius) { continue; }

            int dirX = target.XZ.x < XYZ.x ? -1 : 1;
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayFireDamage(this));
            bool killed = AttackManager.DoAttack(this, target, damage, DamageType.Explosion, dirX);
            // Kills of other unit kinds deal damage but do not count toward the barrel event.
            if (killed && target is ZombieBehaviour)
            {
                Events.Instance.RaiseZombieKilledByBarrel();
            }
        }

        Destroy();
    }
}
