/// <summary>
/// The battle's noise: shots of the left team's units make noise, and each time it reaches the
/// mission's noise level the zombie spawner sends the mission's noise deck.
/// </summary>
public class NoiseManager
{
    /// <summary>
    /// A unit that makes noise; the manager gives it an emitter when it joins the left team.
    /// </summary>
    public interface INoiseEntity
    {
        NoiseEmitter NoiseEmitter { get; set; }
    }

    public class NoiseEmitter
    {
        private readonly NoiseManager manager;

        public NoiseEmitter(NoiseManager manager)
        {
            this.manager = manager;
        }

        public void EmitNoise(int amount)
        {
            manager.AddNoise(amount);
        }
    }

    private readonly UnitRegister unitRegister;
    private readonly ZombieSpawner zombieSpawner;

    public NoiseManager(UnitRegister unitRegister, ZombieSpawner zombieSpawner)
    {
        this.unitRegister = unitRegister;
        this.zombieSpawner = zombieSpawner;
        unitRegister.LeftUnitAdded += OnLeftUnitAdded;
    }

    public int Noise { get; private set; }

    public void FixedUpdate(float deltaTime)
    {
        MissionInfo mission = GameController.Settings.Mission;
        if (mission.NoiseLevel <= 0 || Noise < mission.NoiseLevel)
            return;

        Noise -= mission.NoiseLevel;
        zombieSpawner.SpawnNoiseDeck(mission.NoiseDeck);
    }

    public void Dispose()
    {
        unitRegister.LeftUnitAdded -= OnLeftUnitAdded;
    }

    private void AddNoise(int amount)
    {
        Noise += amount;
        Events.Instance.RaiseBattleNoise(amount);
    }

    private void OnLeftUnitAdded(ICommonBehaviour unit)
    {
        var entity = unit as INoiseEntity;
        if (entity != null)
            entity.NoiseEmitter = new NoiseEmitter(this);
    }
}
