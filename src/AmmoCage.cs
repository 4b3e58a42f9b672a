using UnityEngine;

/// <summary>
/// The rounds a weapon holds: it starts full, a shot spends rounds (never below zero) and a reload
/// adds rounds up to the full count.
/// </summary>
public class AmmoCage
{
    private int ammo;

    public AmmoCage(int ammoOnReload)
    {
        AmmoOnReload = ammoOnReload;
        ammo = ammoOnReload;
    }

    /// <summary>
    /// The rounds of a full cage.
    /// </summary>
    public int AmmoOnReload { get; private set; }

    public bool IsReloaded()
    {
        return ammo >= AmmoOnReload;
    }

    public bool CanSpendAmmo(int count)
    {
        return ammo >= count;
    }

    public void SpendAmmo(int count)
    {
        ammo = Mathf.Max(0, ammo - count);
    }

    public void Reload(int count)
    {
        ammo = Mathf.Min(AmmoOnReload, ammo + count);
    }
}
