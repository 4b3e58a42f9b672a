/*
 * Keeps a unit's hit points and shield as integers, with health clamped between 0 and Max, and
 * raises Changed after each change so views such as the health bar can refresh.
 */
using System;
using UnityEngine;

/// <summary>
/// Health with an optional shield that takes damage first.
/// </summary>
public class HealthPoints
{
    public enum ValueType
    {
        HP,
        Shield,
        Total
    }

    /// <summary>
    /// Raising it through Max leaves Current as it is; lowering it cuts Current down to the new
    /// max.
    /// </summary>
    private int max;

    public event Action Changed = () => { };

    public HealthPoints(int hp) : this(hp, 0)
    {
    }

    public HealthPoints(int hp, int shield)
    {
        max = hp;
        Current = hp;
        // ShieldCurrent is not set here, so the shield starts empty until RestoreFullShield fills
        // it.
        ShieldMax = shield;
    }

    public int Current { get; private set; }

    public int Max
    {
        get { return max; }
        set
        {
            max = value;
            Current = Mathf.Min(Current, max);
            Changed();
        }
    }

    public bool IsMax
    {
        get { return Current >= max; }
    }

    public int ShieldCurrent { get; private set; }

    public int ShieldMax { get; private set; }

    public int Total
    {
        get { return Current + ShieldCurrent; }
    }

    public int CurrentInPercent
    {
        // Integer division rounds down: 37 of 120 gives 3700 / 120 = 30.
        get { return max > 0 ? Current * 100 / max : 0; }
    }

    public int Get(ValueType type)
    {
        switch (type)
        {
        case ValueType.HP:
            return Current;
        case ValueType.Shield:
            return ShieldCurrent;
        default:
            return Total;
        }
    }

    public int GetMax(ValueType type)
    {
        switch (type)
        {
        case ValueType.HP:
            return max;
        case ValueType.Shield:
            return ShieldMax;
        default:
            return max + ShieldMax;
        }
    }

    /// <summary>
    /// The shield absorbs the damage first unless pastShield; health never goes below 0.
    /// </summary>
    public void Subtract(int damage, bool pastShield = false)
    {
        if (damage <= 0)
        {
            return;
        }

        if (!pastShield)
        {
            // With 5 shield and 8 damage, 5 is absorbed, the shield drops to 0 and health loses 3.
            int absorbed = Mathf.Min(ShieldCurrent, damage);
            ShieldCurrent -= absorbed;
            damage -= absorbed;
        }

        Current = Mathf.Max(0, Current - damage);
        Changed();
    }

    public void Restore(int hp)
    {
        // Negative amounts count as 0, so Restore never lowers health, and health never goes past
        // max.
        Current = Mathf.Min(max, Current + Mathf.Max(0, hp));
        Changed();
    }

    public void RestoreFullShield()
    {
        ShieldCurrent = ShieldMax;
        Changed();
    }
}
