using System.Collections.Generic;
using UnityEngine;
using CreatureType = CreatureTemplate.CreatureType;

/// <summary>
/// The hire cooldowns of the units selected for the battle. Every unit starts cooling down when the
/// battle starts, already advanced by the skipped seconds; the energy drink speeds them up.
/// </summary>
public class CooldownManager
{
    private readonly Dictionary<CreatureType, float> remaining = new Dictionary<CreatureType, float>();
    private bool buffActive;

    public CooldownManager(IEnumerable<CreatureType> units, float skipSeconds)
    {
        foreach (CreatureType type in units)
            remaining[type] = Mathf.Max(0, GetCooldown(type) - skipSeconds);
        GameController.Instance.FixedUpdateEvent += OnFixedUpdate;
    }

    public bool IsReady(CreatureType type)
    {
        return GetRemaining(type) <= 0;
    }

    public float GetRemaining(CreatureType type)
    {
        float seconds;
        return remaining.TryGetValue(type, out seconds) ? seconds : 0;
    }

    public void StartCooldown(CreatureType type)
    {
        remaining[type] = GetCooldown(type);
    }

    public void SetBuffActive(bool active)
    {
        buffActive = active;
    }

    public void Dispose()
    {
        GameController.Instance.FixedUpdateEvent -= OnFixedUpdate;
    }

    private static float GetCooldown(CreatureType type)
    {
        return UnitsManager.Instance.GetCreature(type).Cooldown;
    }

    private void OnFixedUpdate()
    {
        float step = Time.fixedDeltaTime;
        if (buffActive)
            step *= BuffManager.Instance.GetBuffCoeff(BuffManager.Type.EnergyDrink);

        foreach (CreatureType type in new List<CreatureType>(remaining.Keys))
            remaining[type] = Mathf.Max(0, remaining[type] - step);
    }
}
