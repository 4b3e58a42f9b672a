using System;
using UnityEngine;

/// <summary>
/// A team's courage (water), which grows with battle time and pays for hired units, and its rage.
/// </summary>
public class WaterManager
{
    public const float MaxWater = 100;
    public const float MaxRage = 100;

    /// <summary>
    /// An amount between 0 and Max that a HUD bar shows.
    /// </summary>
    public class Resource
    {
        public event Action Changed = () => { };

        public Resource(float max)
        {
            Max = max;
        }

        public float Current { get; private set; }

        public float Max { get; private set; }

        public void Add(float amount)
        {
            float value = Mathf.Clamp(Current + amount, 0, Max);
            if (value == Current)
                return;
            Current = value;
            Changed();
        }

        /// <summary>
        /// Takes the amount if there is that much; false, and nothing taken, otherwise.
        /// </summary>
        public bool TrySpend(float amount)
        {
            if (Current < amount)
                return false;
            Current -= amount;
            Changed();
            return true;
        }
    }

    private readonly float gainPerSecond;
    private bool active;

    public WaterManager(float gainPerSecond)
    {
        this.gainPerSecond = gainPerSecond;
        Water = new Resource(MaxWater);
        Rage = new Resource(MaxRage);
        GameController.Instance.FixedUpdateEvent += OnFixedUpdate;
    }

    public Resource Water { get; private set; }

    public Resource Rage { get; private set; }

    public void AddWater(int amount)
    {
        Water.Add(amount);
    }

    public void AddRage(int amount)
    {
        Rage.Add(amount);
    }

    public void SetActive(bool active)
    {
        this.active = active;
    }

    public void Dispose()
    {
        GameController.Instance.FixedUpdateEvent -= OnFixedUpdate;
    }

    private void OnFixedUpdate()
    {
        if (active)
            Water.Add(gainPerSecond * Time.fixedDeltaTime);
    }
}
