using System.Linq;
using UnityEngine;

/// <summary>
/// A thrown grenade: it flies in an arc in MoveDirX and explodes where it lands, hitting the
/// enemies of the thrower's side around it.
/// </summary>
public class GrenadeBehaviour : MonoBehaviour
{
    private const float FlightTime = 0.8f;
    private const float FlightDistance = 160f;
    private const float FlightHeight = 60f;
    private const float Radius = 40f;
    // The thrower releases the grenade 74 units up the road's depth, at hand height; it lands
    // back at the thrower's depth.
    private const float HandHeightZ = 74f;

    private Vector3 startPosition;
    private float flightStart = -1f;
    private bool isPreview;

    public int MoveDirX { get; set; }

    /// <summary>
    /// A grenade shown in the thrower's hand (debug effects): it neither flies nor explodes.
    /// </summary>
    public void SetupAsPreview()
    {
        isPreview = true;
    }

    private void FixedUpdate()
    {
        if (isPreview)
            return;

        if (flightStart < 0f)
        {
            startPosition = transform.position;
            flightStart = Time.fixedTime;
        }

        float t = Mathf.Min((Time.fixedTime - flightStart) / FlightTime, 1f);
        transform.position = startPosition + new Vector3(MoveDirX * FlightDistance * t, FlightHeight * 4f * t * (1f - t), -HandHeightZ * t);
        if (t >= 1f)
            Explode();
    }

    private void Explode()
    {
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayGrenadeBlast());
        Vector3 center = transform.position;
        GameController.Instance.Explosions.SpawnSmallDeathExploson(center);

        UnitTeam team = MoveDirX > 0 ? UnitTeam.Left : UnitTeam.Right;
        int damage = (int)BattleItemUpgradeManager.Instance.GetParameterValue(CreatureTemplate.CreatureType.item_grenade, BattleItemUpgradeManager.UpgradeType.Power);
        foreach (ICommonBehaviour target in GameController.Instance.UnitRegister.GetUnitsForOtherTeam(team).ToArray())
        {
            if (target.IsDead || Vector2.Distance(target.XZ, new Vector2(center.x, center.z)) > Radius)
                continue;

            AttackManager.DoAttack(null, target, damage, DamageType.Explosion, MoveDirX,
                o => o[AttackOption.DealerUnitId] = CreatureTemplate.CreatureType.item_grenade);
        }
        enabled = false;
        Destroy(gameObject);
    }
}
