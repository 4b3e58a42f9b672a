/// <summary>
/// The fixed data of one kind of creature.
/// </summary>
public class CreatureTemplate
{
    public enum CreatureType
    {
        None,

        h_base, h_austin, h_ballisticShielder, h_berserker, h_builder, h_carlos, h_charlotte, h_cheechmarin,
        h_chopper, h_cop, h_farmer, h_firefighter, h_glenn, h_glenn2, h_guard, h_heavyGuard, h_hero, h_jailer,
        h_jailerrifle, h_judi, h_lester, h_lightSoldier, h_mechanic, h_medic, h_naked, h_puke, h_saw, h_sniper,
        h_soldierCap, h_sonya, h_specops, h_swat,

        b_biker, b_bill, b_builder, b_cap, b_farmer, b_naked,

        z_base, z_boss, z_builder, z_cephalopoda, z_cheechmarin, z_chopper, z_cop, z_egg, z_firefighter, z_girl,
        z_heavyGuard, z_monk, z_naked, z_offal, z_preAlien, z_prisoner, z_puke, z_rotten, z_soldier, z_undead,
        z_witch,

        item_grenade, item_medkit, item_red_barrel, item_turret
    }

    public enum CreatureGender
    {
        Male,
        Female
    }
}
