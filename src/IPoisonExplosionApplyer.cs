/// <summary>
/// A unit whose death explosions also poison what they hit.
/// </summary>
public interface IPoisonExplosionApplyer
{
    int PoisonDamage { get; }
}
