/*
 * Sends attacks to their target through one shared AttackOptions, which is cleared on each call,
 * filled by the optional callback and then handed to the target's Attacked.
 */
using UnityEngine;
using System;

public class AttackManager
    {
        static AttackOptions options = new AttackOptions();

        public static bool DoAttack(ICommonBehaviour dealer, ICommonBehaviour target, int damage, DamageType dmgType, int dmgDirX, Action<AttackOptions> setOptions = null)
        {
            options.Clear();

            if (setOptions != null)
                setOptions(options);

            if (target == null)
                throw new System.Exception("AttackManager can't attack target who == null");

            return target.Attacked(dealer, damage, dmgType, dmgDirX, options);
        }
    }
