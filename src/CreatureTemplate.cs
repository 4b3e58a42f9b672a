using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fixed data of one kind of creature, read from data/units.json.
/// </summary>
public class CreatureTemplate
{
    public enum CreatureType
    {
        None,

        h_base, h_austin, h_ballisticShielder, h_berserker, h_builder, h_carlos, h_charlotte, h_cheechmarin,
        h_chopper, h_cop, h_farmer, h_firefighter, h_glenn, h_glenn2, h_grenader, h_guard, h_heavyGuard, h_hero, h_jailer,
        h_jailerrifle, h_judi, h_lester, h_lightSoldier, h_mechanic, h_medic, h_naked, h_puke, h_saw, h_sniper,
        h_soldierCap, h_sonya, h_specops, h_swat,

        b_biker, b_bill, b_builder, b_cap, b_farmer, b_naked,

        z_base, z_boss, z_builder, z_cephalopoda, z_cheechmarin, z_chopper, z_cop, z_egg, z_firefighter, z_girl,
        z_heavyGuard, z_monk, z_naked, z_offal, z_preAlien, z_prisoner, z_puke, z_rotten, z_soldier, z_undead,
        z_witch, z_alienCop, z_psy, z_putrid, z_shielder, z_sphere, z_necromancer, z_yellowFat, z_preEgg, z_tutorial,

        item_grenade, item_medkit, item_red_barrel, item_turret
    }

    public enum CreatureGender
    {
        Male,
        Female
    }

    /// <summary>
    /// Knockback that the creature's hits give (Common, Critical) and the share of a push it resists.
    /// </summary>
    public class PushSettings
    {
        public int Common { get; set; }

        public int Critical { get; set; }

        public float Resist { get; set; }

        public bool HavePush
        {
            get { return Common != 0 || Critical != 0; }
        }

        public int GetPush(PushManager.PushType type)
        {
            return type == PushManager.PushType.Critical ? Critical : Common;
        }

        public float ApplyResistTo(float push)
        {
            return push * (1f - Resist);
        }
    }

    public class UnitBuyCondition
    {
        public InGameCurrencies Currency { get; set; }

        public int Price { get; set; }
    }

    public CreatureType UnitId { get; set; }

    /// <summary>
    /// Water that hiring the unit costs.
    /// </summary>
    public int Cost { get; set; }

    /// <summary>
    /// Seconds between two hires of the unit.
    /// </summary>
    public float Cooldown { get; set; }

    public CreatureGender Gender { get; set; }

    public int HP { get; set; }

    public int Shield { get; set; }

    /// <summary>
    /// Walking speed in points per second.
    /// </summary>
    public float Speed { get; set; }

    /// <summary>
    /// Percent chance to walk on instead of resting.
    /// </summary>
    public int Agility { get; set; }

    /// <summary>
    /// Percent chance to strike or shoot at once instead of waiting first.
    /// </summary>
    public int Aggression { get; set; }

    public Damage MeleeDamage { get; set; } = new Damage { Type = DamageType.Melee };

    /// <summary>
    /// Null for creatures that only fight in melee.
    /// </summary>
    public Weapon Weapon { get; set; }

    public float MeleeZoneX { get; set; } = 30f;

    public float MeleeZoneZ { get; set; } = 15f;

    public float Width { get; set; } = 30f;

    /// <summary>
    /// A melee hit also strikes other enemies this far along x around the target (0: none).
    /// </summary>
    public float AoeRadius { get; set; }

    public float AoeHalfRadiusZ { get; set; }

    public int IdleCount { get; set; } = 1;

    public int SpecialActionProbability { get; set; }

    public PushSettings PushInfo { get; set; } = new PushSettings();

    public float SpawnShift { get; set; }

    /// <summary>
    /// Share of each damage type that the creature ignores, 0 to 1.
    /// </summary>
    public Dictionary<DamageType, float> Resists { get; set; } = new Dictionary<DamageType, float>();

    /// <summary>
    /// Goes only for the enemy base (or a cephalopod), outflanking other enemies.
    /// </summary>
    public bool IsBaseAttacker { get; set; }

    /// <summary>
    /// Height of the sprite above the ground line, in points.
    /// </summary>
    public float AnimOffsetY { get; set; }

    public UnitBuyCondition BuyCondition { get; set; } = new UnitBuyCondition();

    public float GetResist(DamageType type)
    {
        float resist;
        return Resists.TryGetValue(type, out resist) ? resist : 0f;
    }

    public static void ApplyAnimOffsetY(CreatureType type, Transform animTransform)
    {
        float footOffsetY, spriteOffsetY, shadowOffsetY;
        CreaturesOffsets.GetFootOffsetY(type, out footOffsetY, out spriteOffsetY, out shadowOffsetY);
        Vector3 pos = animTransform.localPosition;
        pos.y = spriteOffsetY;
        animTransform.localPosition = pos;
    }
}
