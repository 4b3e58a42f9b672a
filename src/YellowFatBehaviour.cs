/*
 * Zombie that disintegrates on death and sprays blood, then spawns one damage explosion at its
 * position on each death-animation event. The explosion strength rises 1, 2, 3. PoisonDamage gives
 * poison explosions a fixed 4.
 */
using UnityEngine;

public class YellowFatBehaviour : ZombieBehaviour, IPoisonExplosionApplyer
{
    const int MAX_EXP_STRENGTH = 3;

    int expStrength = 1;

    public int PoisonDamage
    {
        get { return 4; }
    }

    protected override void Die()
    {
        MarkDisintegrated();
        base.Die();
        GameController.Instance.Explosions.SpawnBloodExplosion(XYZ);
    }

    protected override void OnDieAnimEvent()
    {
        // A fourth event leaves expStrength at 4, so that event and every later one log an error
        // and spawn nothing.
        if (expStrength > MAX_EXP_STRENGTH)
        {
            Debug.LogErrorFormat("ExpStrength > {0}; Strength: {1}", MAX_EXP_STRENGTH, expStrength);
        }
        else
        {
            SpawnExplosion(expStrength);
            expStrength++;
        }
    }

    void SpawnExplosion(int expStrength)
    {
        var dExplosion = Instantiate(GameController.Instance.Explosions.DamageExplosion);
        dExplosion.transform.position = XYZ;
        // The damage comes from the template's melee value, while the strength step scales the
        // explosion.
        var damage = Creature.Template.MeleeDamage.Value;
        var info = new DamageExplosion.ExplosionInfo(expStrength, this, damage);
        dExplosion.InitUnitExplosion(info);
    }
}
