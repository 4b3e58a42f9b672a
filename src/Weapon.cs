using System;
using Newtonsoft.Json;

/// <summary>
/// A ranged unit's gun, read with its template from data/units.json; each unit gets its own copy
/// with a full ammo cage. Name is the weapon type's name, so renaming the weapon changes its type.
/// </summary>
public class Weapon
{
    public enum WeaponType
    {
        Pistol,
        Shotgun,
        Mp5,
        Uzi,
        Rifle,
        Spas,
        Smoker,
        AK47,
        Taser,
        Turret,
        Flamethrower
    }

    private string name;

    public Weapon()
    {
    }

    public Weapon(Weapon source)
    {
        Name = source.Name;
        Damage = new Damage(source.Damage);
        RangeRadius = source.RangeRadius;
        ShootAngle = source.ShootAngle;
        OffsetX = source.OffsetX;
        Charges = source.Charges;
        NeedAmmoToShoot = source.NeedAmmoToShoot;
        WeaponNoise = source.WeaponNoise;
        Ammo = source.Ammo;
        Cage = new AmmoCage(Ammo);
    }

    public string Name
    {
        get { return name; }
        set
        {
            name = value;
            Type = (WeaponType)Enum.Parse(typeof(WeaponType), value);
        }
    }

    public WeaponType Type { get; private set; }

    public Damage Damage { get; set; } = new Damage { Type = DamageType.Range };

    /// <summary>
    /// How far the weapon reaches, from the bullet's spawn point.
    /// </summary>
    public float RangeRadius { get; set; }

    /// <summary>
    /// Half-angle in degrees, on the ground plane, within which a target can be shot.
    /// </summary>
    [JsonProperty] public float ShootAngle { get; private set; }

    /// <summary>
    /// Distance along the facing from the unit to the muzzle.
    /// </summary>
    [JsonProperty] public int OffsetX { get; private set; }

    /// <summary>
    /// Bullets per shot (a shotgun fires several); a shot spends one round whatever this is.
    /// </summary>
    [JsonProperty] public int Charges { get; private set; } = 1;

    [JsonProperty] public int NeedAmmoToShoot { get; private set; } = 1;

    [JsonProperty] public int WeaponNoise { get; private set; }

    /// <summary>
    /// Rounds in a full cage.
    /// </summary>
    [JsonProperty] private int Ammo { get; set; }

    [JsonIgnore] public AmmoCage Cage { get; set; }
}
