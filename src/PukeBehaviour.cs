/*
 * A zombie whose rest may be replaced by one play of its special clip with no event callback. Its
 * pre-attack action takes the same random choice, so before attacking it either plays the special
 * clip or rests.
 */
using System.Collections;

public class PukeBehaviour : ZombieBehaviour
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
            return CoPlayClipOnce(clipSpecial, null);
        }
        else
        {
            return base.CoRest();
        }
    }

    protected override IEnumerator CoDoActionBeforeAttack(int clipWait)
    {
        return CoRest();
    }
}
