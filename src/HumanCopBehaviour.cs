/*
 * A ranged human whose melee attack is replaced by a second reload clip that adds one round to its
 * weapon cage.
 */
using System.Collections;
using UnityEngine;

public class HumanCopBehaviour : HumanRangeBehaviour
{
    private int clipReload2;

    protected override void InitAnimationClips()
    {
        base.InitAnimationClips();
        clipReload2 = BattleUnit.GetClip(ClipData.HashReload2);
    }

    protected override IEnumerator CoAttackMelee(ICommonBehaviour meleeTarget, int clipWait)
    {
        return CoReload(clipReload2, 1);
    }
}
