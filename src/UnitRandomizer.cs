using UnityEngine;

/// <summary>
/// The unit's own variation: a slightly different walking speed, and the Elite bonus (more damage,
/// faster) with its look.
/// </summary>
public class UnitRandomizer
{
    public enum Bonus
    {
        None,
        Elite
    }

    private const float SpeedSpread = 0.1f;
    private const float EliteSpeedFactor = 1.2f;
    private const float EliteDamageFactor = 1.5f;

    private readonly CommonUnitBehaviour unit;

    private UnitRandomizer(CommonUnitBehaviour unit)
    {
        this.unit = unit;
    }

    public Bonus CurrentBonus { get; private set; }

    public static UnitRandomizer Create(CommonUnitBehaviour unit)
    {
        var randomizer = new UnitRandomizer(unit);
        unit.Creature.Speed.SetDefaultSpeed(GetRandomizedMoveSpeed(unit.Creature.Speed.DefaultSpeed, false));
        randomizer.ChangeCurrentBonus(unit.SpawnBonus);
        return randomizer;
    }

    /// <summary>
    /// The speed give or take a tenth; an elite one is a fifth faster.
    /// </summary>
    public static float GetRandomizedMoveSpeed(float speed, bool isElite)
    {
        float randomized = speed * Random.Range(1f - SpeedSpread, 1f + SpeedSpread);
        return isElite ? randomized * EliteSpeedFactor : randomized;
    }

    public void ChangeCurrentBonus(Bonus bonus)
    {
        if (bonus == CurrentBonus)
        {
            return;
        }
        CurrentBonus = bonus;
        if (bonus == Bonus.Elite)
        {
            var creature = unit.Creature;
            creature.MeleeDamage.Value = Mathf.RoundToInt(creature.MeleeDamage.Value * EliteDamageFactor);
            if (creature.Weapon != null)
            {
                creature.Weapon.Damage.Value = Mathf.RoundToInt(creature.Weapon.Damage.Value * EliteDamageFactor);
            }
            creature.Speed.SetDefaultSpeed(creature.Speed.DefaultSpeed * EliteSpeedFactor);
        }
    }

    /// <summary>
    /// Shows the bonus on the unit: an elite one wears the elite glow.
    /// </summary>
    public void UpdateVisualBonusEffect()
    {
        if (CurrentBonus == Bonus.Elite)
        {
            unit.BattleUnit.StartMoraleIndication(FearAndRageAnimation.AnimationType.Elite);
        }
        else
        {
            unit.BattleUnit.StopMoraleIndication(FearAndRageAnimation.AnimationType.Elite);
        }
    }
}
