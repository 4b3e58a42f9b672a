/*
 * A zombie whose rest may instead play its special clip and then convert into an egg creature;
 * otherwise it rests as usual.
 */
using System.Collections;
using UnityEngine;

public class PreEggBehaviour : ZombieBehaviour
{
    private int clipSpecial;

    protected override void CustomZombieInit()
    {
        base.CustomZombieInit();
        clipSpecial = ClipSpecial;
    }

    protected override IEnumerator CoRest()
    {
        if (UnityEngine.Random.Range(0, 100) < Creature.Template.SpecialActionProbability)
        {
            yield return CoPlayClipOnce(clipSpecial, null);
            // No conversion happens if the unit died during the clip.
            if (!IsDead)
            {
                ConvertTo(CreatureTemplate.CreatureType.z_egg, 8);
            }
        }
        else
        {
            yield return base.CoRest();
        }
    }
}
