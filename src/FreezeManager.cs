using System.Collections.Generic;

/// <summary>
/// Holds units still while something (a push) freezes them; freezes nest, and the unit is told when
/// it becomes frozen and when the last freeze is released.
/// </summary>
public class FreezeManager
{
    private readonly Dictionary<ICommonBehaviour, int> freezes = new Dictionary<ICommonBehaviour, int>();

    public void PushFreeze(ICommonBehaviour unit)
    {
        int count;
        freezes.TryGetValue(unit, out count);
        freezes[unit] = count + 1;
        if (count == 0)
            SetFrozen(unit, true);
    }

    /// <summary>
    /// Releases one freeze; a unit that is not frozen is ignored.
    /// </summary>
    public void PushUnfreeze(ICommonBehaviour unit)
    {
        int count;
        if (!freezes.TryGetValue(unit, out count))
            return;

        if (count > 1)
        {
            freezes[unit] = count - 1;
            return;
        }

        freezes.Remove(unit);
        SetFrozen(unit, false);
    }

    private static void SetFrozen(ICommonBehaviour unit, bool frozen)
    {
        var commonUnit = unit as CommonUnitBehaviour;
        if (commonUnit != null)
            commonUnit.SetFrozen(frozen);
    }
}
