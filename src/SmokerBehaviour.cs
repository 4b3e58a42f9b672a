/*
 * A zombie whose rest and pre-attack action may each be replaced by a shot. The fire clip plays,
 * and its callback spends one ammo and spawns one bullet per weapon charge. CustomZombieInit turns
 * on shield effects and caches the fire clip instead of the special clip.
 */
using System.Collections;
using UnityEngine;

public class SmokerBehaviour : ZombieBehaviour
{
    private int clipSpecial;
    
    protected override void CustomZombieInit()
    {
        base.CustomZombieInit();
        BattleUnit.SetShieldEffects(true);
        clipSpecial = BattleUnit.GetClip(ClipData.HashFire);
    }

    protected override IEnumerator CoRest()
    {
        if (UnityEngine.Random.Range(0, 100) < Creature.Template.SpecialActionProbability)
        {
            yield return CoSpecial();
        }
        else
        {
            yield return base.CoRest();
        }
    }
    
    protected override IEnumerator CoDoActionBeforeAttack(int clipWait)
    {
        // This uses the same probability as the rest roll, so a shot can come from either rest or
        // attack.
        if (UnityEngine.Random.Range(0, 100) < Creature.Template.SpecialActionProbability)
        {
            yield return CoSpecial();
        }
        else
        {
            yield return base.CoDoActionBeforeAttack(clipWait);
        }
    }
    
    private IEnumerator CoSpecial()
    {
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.WeaponShoot(BattleUnit.AudioSource, Creature.Weapon.Type, null));
        yield return CoPlayClipOnce(clipSpecial, Shoot);
    }
    
    private void Shoot()
    {
        // One ammo is spent per volley, whatever the charge count.
        Creature.Weapon.Cage.SpendAmmo(1);
        for (int i = 0; i < Creature.Weapon.Charges; i++)
        {
            SpawnBullet(i);
        }
    }

    private void SpawnBullet(int i)
    {
        Vector3 random = default(Vector3);
        // Integer Range excludes its maximum, so the X jitter is -12..5 added to the weapon offset
        // and mirrored by direction; Y is -7..7.
        random.x = (Creature.Weapon.OffsetX + UnityEngine.Random.Range(-12, 6)) * Targeter.MoveDirectionX;
        random.y = UnityEngine.Random.Range(-7, 8);
        var pos = XYZ + random;

        var bullet = Instantiate(GameController.Instance.Bullet);
        bullet.transform.position = pos;
        bullet.Init(this, Creature.Weapon, this.transform.position, Creature.Weapon.ShootAngle, gameObject.layer, Targeter.MoveDirectionX, Team);
    }
}
