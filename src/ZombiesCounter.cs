using UnityEngine;

/// <summary>
/// The HUD's count of the zombies killed in an event battle; counts while it is shown and the
/// battle goes on.
/// </summary>
public class ZombiesCounter : MonoBehaviour
{
    [SerializeField] private TextV2 counterText;

    public int ZombiesKilled { get; private set; }

    private void OnEnable()
    {
        ZombiesKilled = 0;
        counterText.text = "0";
        Events.Instance.UnitKilled += OnUnitKilled;
    }

    private void OnDisable()
    {
        Events.Instance.UnitKilled -= OnUnitKilled;
    }

    private void OnUnitKilled(CommonUnitBehaviour unit)
    {
        if (GameController.Instance.BattleState != GameController.BattleStateEnum.InProgress ||
            unit.Team != UnitTeam.Right || !UnitsManager.IsZombie(unit.CreatureType))
            return;

        ZombiesKilled++;
        counterText.text = ZombiesKilled.ToString();
    }
}
