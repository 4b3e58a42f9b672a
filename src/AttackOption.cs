/// <summary>
/// Keys of the extra values an attack carries in AttackOptions.
/// </summary>
public enum AttackOption
{
    Critical,
    DamagePastShield,
    DealerUnitId,
    DenySpawnDamageEffect,
    PlaySound,
    TransformPosition
}
