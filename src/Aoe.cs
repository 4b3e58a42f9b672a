/// <summary>
/// Names of the area-effect templates, their options and the events a zone can raise.
/// </summary>
public static class Aoe
{
    public enum Template
    {
        SimpleDust,
        NecromancerZone,
        SmallFireExplosion
    }

    public enum TemplateOption
    {
        LifeTime,
        HalfSize,
        TrackingUnits,
        TargetsUpdateDelay
    }

    public enum EffectOption
    {
        Damage,
        SpawnType
    }

    public enum Event
    {
        Spawn
    }
}
