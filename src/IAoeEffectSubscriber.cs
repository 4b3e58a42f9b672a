/// <summary>
/// An area effect that hooks itself to each zone of its template.
/// </summary>
public interface IAoeEffectSubscriber
{
    void AoeSubscribe(AoeObject aoe);
}
