/// <summary>
/// A saved copy of a unit's changeable stats, to put them back later.
/// </summary>
public class UnitState
{
    private int aggression;
    private int agility;
    private float? speed;
    private int meleeDamage;
    private float critChance;
    private float meleeZoneX;
    private float meleeZoneZ;
    private bool haveResistForFreezeDebuff;

    /// <summary>
    /// Reads the creature's stats, its targeter's melee zone and the freeze-resist flag into the
    /// fields. Restore writes the same eight values back, so a Restore before any Save writes
    /// zeros, false and a null speed.
    /// </summary>
    public void Save(CommonHumanBehaviour unit)
    {
        var creature = unit.Creature;
        aggression = creature.Aggression;
        agility = creature.Agility;
        // Only a speed that differs from DefaultSpeed is kept. A default speed is stored as null,
        // and Restore passes that null to SetCustomSpeed unchanged.
        speed = creature.Speed.Current != creature.Speed.DefaultSpeed ? creature.Speed.Current : (float?)null;
        meleeDamage = creature.MeleeDamage.Value;
        critChance = creature.MeleeDamage.CritChance;
        meleeZoneX = unit.Targeter.MeleeZoneX;
        meleeZoneZ = unit.Targeter.MeleeZoneZ;
        haveResistForFreezeDebuff = unit.HaveResistForFreezeDebuff;
    }

    public void Restore(CommonHumanBehaviour unit)
    {
        var creature = unit.Creature;
        creature.Aggression = aggression;
        creature.Agility = agility;
        creature.Speed.SetCustomSpeed(speed);
        creature.MeleeDamage.Value = meleeDamage;
        creature.MeleeDamage.CritChance = critChance;
        unit.Targeter.MeleeZoneX = meleeZoneX;
        unit.Targeter.MeleeZoneZ = meleeZoneZ;
        unit.HaveResistForFreezeDebuff = haveResistForFreezeDebuff;
    }
}
