using System;

/// <summary>
/// A unit's walking speed in points per second: the default, or a custom one while it is set.
/// </summary>
public class MoveSpeed
{
    private float? customSpeed;

    public event Action Changed = () => { };

    public MoveSpeed(float defaultSpeed)
    {
        DefaultSpeed = defaultSpeed;
    }

    public float DefaultSpeed { get; private set; }

    public float Current
    {
        get { return customSpeed ?? DefaultSpeed; }
    }

    public void SetDefaultSpeed(float speed)
    {
        DefaultSpeed = speed;
        Changed();
    }

    public void SetCustomSpeed(float? speed)
    {
        customSpeed = speed;
        Changed();
    }
}
