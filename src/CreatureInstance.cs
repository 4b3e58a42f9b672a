/// <summary>
/// The live stats of one unit, copied from its template so that changes stay with the unit.
/// </summary>
public class CreatureInstance
{
    /// <summary>
    /// bonusBattle is the upgrade bonus in percent on health and damage.
    /// </summary>
    public CreatureInstance(CreatureTemplate template, int bonusBattle = 0)
    {
        Template = template;
        float bonusFactor = (100 + bonusBattle) / 100f;
        HealthPoints = new HealthPoints(UnityEngine.Mathf.RoundToInt(template.HP * bonusFactor), template.Shield);
        HealthPoints.RestoreFullShield();
        Speed = new MoveSpeed(template.Speed);
        MeleeDamage = new Damage(template.MeleeDamage);
        MeleeDamage.Value = UnityEngine.Mathf.RoundToInt(MeleeDamage.Value * bonusFactor);
        if (template.Weapon != null)
        {
            Weapon = new Weapon(template.Weapon);
            Weapon.Damage.Value = UnityEngine.Mathf.RoundToInt(Weapon.Damage.Value * bonusFactor);
        }
        Agility = template.Agility;
        Aggression = template.Aggression;
    }

    public CreatureTemplate Template { get; private set; }

    public HealthPoints HealthPoints { get; private set; }

    public MoveSpeed Speed { get; private set; }

    public Damage MeleeDamage { get; private set; }

    public Weapon Weapon { get; private set; }

    public int Agility { get; set; }

    public int Aggression { get; set; }
}
