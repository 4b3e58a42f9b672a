using UnityEngine;

/// <summary>
/// A shot in flight: it heads for the nearest enemy within the shoot angle (else straight ahead),
/// hits the first enemy on its path with the weapon's damage and vanishes beyond the weapon's
/// range.
/// </summary>
public class Bullet : MonoBehaviour
{
    private const float Speed = 1500f;
    /// <summary>
    /// Units have no depth, so a bullet hits those within this distance of its line.
    /// </summary>
    private const float HitHalfDepth = 10f;
    private const float HitHeight = 40f;

    private ICommonBehaviour owner;
    private Weapon weapon;
    private UnitTeam team;
    private int dirX;
    private Vector2 startXZ;
    private Vector2 direction;

    private Vector2 XZ
    {
        get { return new Vector2(transform.position.x, transform.position.z); }
    }

    /// <summary>
    /// ownerPosition is where the shooter stands; the bullet starts where it was placed.
    /// </summary>
    public void Init(ICommonBehaviour owner, Weapon weapon, Vector3 ownerPosition, float shootAngle, int layer, int dirX, UnitTeam team)
    {
        this.owner = owner;
        this.weapon = weapon;
        this.team = team;
        this.dirX = dirX;
        gameObject.layer = layer;
        transform.localScale = new Vector3(dirX, 1, 1);
        startXZ = XZ;

        ICommonBehaviour aim = null;
        float aimDistance = weapon.RangeRadius;
        foreach (var t in GameController.Instance.UnitRegister.GetUnitsForOtherTeam(team))
        {
            if (t.IsDead || !UnitShootingUtils.IsGoodShootAngle(startXZ, dirX, shootAngle, t))
            {
                continue;
            }

            float distance = Vector2.Distance(startXZ, UnitShootingUtils.NearestPoint(startXZ, t));
            if (distance <= aimDistance)
            {
                aim = t;
                aimDistance = distance;
            }
        }

        direction = aim != null ? (UnitShootingUtils.NearestPoint(startXZ, aim) - startXZ).normalized : Vector2.zero;
        if (direction == Vector2.zero)
        {
            direction = new Vector2(dirX, 0);
        }
    }

    private void FixedUpdate()
    {
        if (weapon == null)
        {
            return;
        }

        Vector2 from = XZ;
        Vector2 to = from + direction * Speed * Time.fixedDeltaTime;

        ICommonBehaviour hit = null;
        float hitEnter = float.MaxValue;
        foreach (var t in GameController.Instance.UnitRegister.GetUnitsForOtherTeam(team))
        {
            float enter;
            if (!t.IsDead && Crosses(from, to, t, out enter) && enter < hitEnter)
            {
                hit = t;
                hitEnter = enter;
            }
        }

        if (hit != null)
        {
            Vector2 point = Vector2.Lerp(from, to, hitEnter);
            bool critical = weapon.Damage.CheckIfCritical();
            AttackManager.DoAttack(owner, hit, weapon.Damage.Value, weapon.Damage.Type, dirX, o => o[AttackOption.Critical] = critical);

            var fx = Instantiate(GameController.Instance.BattleEffects.FxBulletHit);
            fx.transform.position = new Vector3(point.x, ApplySpriteOffsetY.Get(point.y) + HitHeight, point.y);
            Destroy(gameObject);
            return;
        }

        transform.position = new Vector3(to.x, transform.position.y, to.y);
        if (Vector2.Distance(startXZ, to) > weapon.RangeRadius)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Whether the step from..to enters the target's box (widened by the hit depth); enter is the
    /// step's fraction where it does.
    /// </summary>
    private static bool Crosses(Vector2 from, Vector2 to, ICommonBehaviour target, out float enter)
    {
        enter = 0f;
        float exit = 1f;
        return Slab(from.x, to.x - from.x, target.Left, target.Right, ref enter, ref exit)
               && Slab(from.y, to.y - from.y, target.Front - HitHalfDepth, target.Back + HitHalfDepth, ref enter, ref exit);
    }

    private static bool Slab(float start, float delta, float min, float max, ref float enter, ref float exit)
    {
        if (Mathf.Abs(delta) < 1e-6f)
        {
            return start >= min && start <= max;
        }

        float t1 = (min - start) / delta;
        float t2 = (max - start) / delta;
        enter = Mathf.Max(enter, Mathf.Min(t1, t2));
        exit = Mathf.Min(exit, Mathf.Max(t1, t2));
        return enter <= exit;
    }
}
