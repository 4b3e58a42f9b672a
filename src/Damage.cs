using UnityEngine;

/// <summary>
/// A damage value with its type and the chance (0 to 1) of a critical hit.
/// </summary>
public class Damage
{
    public Damage()
    {
    }

    public Damage(Damage source)
    {
        Value = source.Value;
        Type = source.Type;
        CritChance = source.CritChance;
    }

    public int Value { get; set; }

    public DamageType Type { get; set; }

    public float CritChance { get; set; }

    public bool CheckIfCritical()
    {
        return CritChance > 0f && Random.Range(0f, 1f) < CritChance;
    }
}
