/// <summary>
/// The bandit truck's spawner: the mission's waves come out of the truck.
/// </summary>
public class BanditSpawner : ZombieSpawner
{
    public void InitBanditSpawner(UnitTeam team, BanditTruckController truck)
    {
        InitZombieSpawner(team, truck.transform, true);
    }
}
