using UnityEngine;
using CreatureType = CreatureTemplate.CreatureType;

/// <summary>
/// The bus's spawner: hired humans leave the bus by its door, until the door is locked.
/// </summary>
public class HumanSpawner : Spawner
{
    private BattleBus bus;
    private WaterManager waterManager;
    private bool doorLocked;

    public static HumanSpawner Instance { get; private set; }

    public override float XPosUnderShooterFire
    {
        get { return bus.BusBehaviour.Right; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(Instance, this))
            Instance = null;
    }

    public void InitHumanSpawner(UnitTeam team, BattleBus bus, WaterManager waterManager)
    {
        Team = team;
        this.bus = bus;
        this.waterManager = waterManager;
    }

    /// <summary>
    /// Pays the cost in water and puts the hired human at the bus door; null, and nothing paid,
    /// when the water is short, the door is locked or the spawner stopped.
    /// </summary>
    public CommonUnitBehaviour HireHuman(CreatureType type, int cost)
    {
        if (doorLocked || IsStopped || !waterManager.Water.TrySpend(cost))
            return null;

        float z = Random.Range(GameController.RoadMinZ, GameController.RoadMaxZ);
        CommonUnitBehaviour unit = SpawnUnit(type, bus.BusBehaviour.Right, z);
        Events.Instance.RaiseUnitHired(type);
        return unit;
    }

    public void LockDoorNow()
    {
        doorLocked = true;
    }
}
