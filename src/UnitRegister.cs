/*
 * Keeps all registered units in one list and left-team units in a second list as well, and raises
 * events as units come and go. UnregisterUnit raises LeftUnitRemoved before UnitRemoved. The death
 * and attack events are only passed on by the Raise methods, so a unit that dies here stays in the
 * lists until it is unregistered.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The units on the battlefield, by team, and the battle's unit events.
/// </summary>
public class UnitRegister
{
    /// <summary>
    /// Each event starts with an empty handler, so raising it needs no null check.
    /// </summary>
    public event Action<ICommonBehaviour> UnitDied = u => { };
    public event Action<ICommonBehaviour> UnitRemoved = u => { };
    public event Action<ICommonBehaviour> LeftUnitAdded = u => { };
    public event Action<ICommonBehaviour> LeftUnitRemoved = u => { };
    public event Action<ICommonBehaviour, ICommonBehaviour, int, DamageType, int, AttackOptions> UnitWasAttacked =
        (dealer, attacked, damage, type, dirX, options) => { };

    private readonly List<ICommonBehaviour> units = new List<ICommonBehaviour>();
    private readonly List<ICommonBehaviour> leftUnits = new List<ICommonBehaviour>();
    private readonly List<MedkitBehaviour> medkits = new List<MedkitBehaviour>();

    /// <summary>
    /// Units, LeftUnits and Medkits return the lists themselves, not copies.
    /// </summary>
    public List<ICommonBehaviour> Units
    {
        get { return units; }
    }

    public List<ICommonBehaviour> LeftUnits
    {
        get { return leftUnits; }
    }

    public List<MedkitBehaviour> Medkits
    {
        get { return medkits; }
    }

    /// <summary>
    /// Whether a human has come onto the battlefield for the left team.
    /// </summary>
    public bool HumanUnitHired { get; private set; }

    public void RegisterUnit(ICommonBehaviour unit)
    {
        // A second registration of the same unit returns early, so it is never listed twice and
        // LeftUnitAdded never fires twice for it.
        if (units.Contains(unit))
            return;

        units.Add(unit);
        if (unit.Team == UnitTeam.Left)
        {
            leftUnits.Add(unit);
            // Nothing in this class sets HumanUnitHired back to false, even after the human is
            // unregistered.
            if (unit.Type == UnitType.Human)
                HumanUnitHired = true;
            LeftUnitAdded(unit);
        }
    }

    /// <summary>
    /// Removes the unit; a unit not registered is ignored.
    /// </summary>
    public void UnregisterUnit(ICommonBehaviour unit)
    {
        if (!units.Remove(unit))
            return;

        if (leftUnits.Remove(unit))
            LeftUnitRemoved(unit);
        UnitRemoved(unit);
    }

    public List<ICommonBehaviour> GetUnits(UnitTeam team)
    {
        // Builds a new list each call, while GetUnitsForOtherTeam is lazy and reads the units list
        // only when enumerated.
        return units.Where(u => u.Team == team).ToList();
    }

    public IEnumerable<ICommonBehaviour> GetUnitsForOtherTeam(UnitTeam team)
    {
        return units.Where(u => u.Team != team);
    }

    public void RaiseUnitDied(ICommonBehaviour unit)
    {
        UnitDied(unit);
    }

    public void RaiseUnitWasAttacked(ICommonBehaviour dealer, ICommonBehaviour attacked, int damage, DamageType damageType,
                                     int dirX, AttackOptions options)
    {
        UnitWasAttacked(dealer, attacked, damage, damageType, dirX, options);
    }
}
