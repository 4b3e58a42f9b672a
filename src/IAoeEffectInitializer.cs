/// <summary>
/// An area effect that takes its options before it is subscribed to zones.
/// </summary>
public interface IAoeEffectInitializer
{
    void AoeEffectInit(AoeOptions<Aoe.EffectOption> options);
}
