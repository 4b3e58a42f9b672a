using UnityEngine;

namespace BattleZombies
{
    /// <summary>
    /// A zombie blown apart by a heavy hit; the rules say which deaths show it.
    /// </summary>
    public class FxZombieMegaDamage : MonoBehaviour
    {
        /// <summary>
        /// Ordinary zombies only: big zombies and the specials that vanish in their own way are left out.
        /// </summary>
        public static bool IsSuitableCreature(CreatureTemplate.CreatureType type)
        {
            switch (type)
            {
                case CreatureTemplate.CreatureType.z_naked:
                case CreatureTemplate.CreatureType.z_puke:
                case CreatureTemplate.CreatureType.z_girl:
                case CreatureTemplate.CreatureType.z_builder:
                case CreatureTemplate.CreatureType.z_cop:
                case CreatureTemplate.CreatureType.z_rotten:
                case CreatureTemplate.CreatureType.z_firefighter:
                case CreatureTemplate.CreatureType.z_cheechmarin:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsSuitableDamage(DamageType damageType)
        {
            return damageType == DamageType.Explosion || damageType == DamageType.Common;
        }

        /// <summary>
        /// A hit of at least twice the health the zombie had left.
        /// </summary>
        public static bool IsStrongHit(int healthBefore, int damage)
        {
            return damage >= 2 * healthBefore;
        }
    }
}
