using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The humans' morale, checked once a second: a human with more than twice as many enemies as
/// allies (itself included) within MoraleRadius is afraid (the moral debuff) until that passes.
/// </summary>
public class MoraleV2Manager
{
    public const int TicksPerCheck = 60;
    public const float MoraleRadius = 60;

    private readonly UnitRegister unitRegister;
    private readonly HashSet<CommonUnitBehaviour> afraid = new HashSet<CommonUnitBehaviour>();

    public MoraleV2Manager(UnitRegister unitRegister)
    {
        this.unitRegister = unitRegister;
    }

    public void Update(int tick)
    {
        if (tick % TicksPerCheck != 0)
            return;

        afraid.RemoveWhere(u => u == null || u.IsDead);
        foreach (CommonUnitBehaviour unit in unitRegister.Units.OfType<CommonUnitBehaviour>().ToList())
        {
            if (unit.Type != UnitType.Human || unit.IsDead)
                continue;

            int allies = unitRegister.Units.Count(u => u.Team == unit.Team && IsNear(unit, u));
            int enemies = unitRegister.Units.Count(u => u.Team != unit.Team && u.Type != UnitType.Base && IsNear(unit, u));
            bool isAfraid = enemies > 2 * allies;
            if (isAfraid == afraid.Contains(unit))
                continue;

            if (isAfraid)
                afraid.Add(unit);
            else
                afraid.Remove(unit);
            unit.SetMoralDebuff(isAfraid);
        }
    }

    public void Dispose()
    {
        afraid.Clear();
    }

    private static bool IsNear(ICommonBehaviour a, ICommonBehaviour b)
    {
        return Vector2.Distance(a.XZ, b.XZ) <= MoraleRadius;
    }
}
