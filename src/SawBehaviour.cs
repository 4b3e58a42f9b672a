/*
 * A melee human whose critical attack can become a repeating attack. When the next attack is
 * critical and the target is alive and in the melee zone, the unit plays a start clip. If the
 * target is still there afterwards, it loops an idle clip whose events each trigger a melee hit,
 * up to five. Every other attack uses the base melee attack. Clip changes drive the sound
 * controller: the start clip starts the sound and any clip other than the special idle releases
 * it.
 */
using System.Collections;

public class SawBehaviour : HumanBehaviour
{
    private int clipSpecialStart;
    private int clipSpecialIdle;

    private int attackLoops;

    private SawSoundController sawSoundController;

    public override void InitHuman(Spawner.SpawnInfo info)
    {
        // Read before base init so the callback compares against the real clip IDs when clips
        // change during init.
        clipSpecialStart = info.BattleUnit.GetClip(ClipData.HashSpecialStart);
        clipSpecialIdle = info.BattleUnit.GetClip(ClipData.HashSpecialIdle);

        base.InitHuman(info);

        sawSoundController = new SawSoundController();
        sawSoundController.Init(this);
    }

    private void OnMeleeLoopAttackTriggered()
    {
        // Each loop event deals a normal melee hit and counts toward the five-hit cap.
        OnMeleeAttackTriggered();
        attackLoops++;
    }

    private bool IsNeedAttackLoopContinue()
    {
        return (Target != null) && !Target.IsDead && Targeter.IsTargetInMeleeZone(Target, 0f);
    }

    public override void ClipChangingCallback(int clip)
    {
        base.ClipChangingCallback(clip);

        // Clip changes can arrive during base init, before the sound controller exists.
        if (sawSoundController == null)
            return;

        if(clip == clipSpecialStart)
        {
            sawSoundController.SawStart();
        }
        else if (clip != clipSpecialIdle)
        {
            sawSoundController.SawRelease();
        }
    }

    protected override IEnumerator CoPerformNonLoopMeleeAttack()
    {
        bool continueAttack = IsNeedAttackLoopContinue();

        // The looped attack needs both a critical and a valid target. If either is missing, the
        // base attack plays instead.
        if (!continueAttack || !IsNextAttackCritical)
        {
            var waitBaseAttack = base.CoPerformNonLoopMeleeAttack();

            while (waitBaseAttack.MoveNext())
            {
                yield return waitBaseAttack.Current;
            }

            yield break;
        }
        else
        {
            BattleUnit.PlayClip(clipSpecialStart);

            do
            {
                if (IsDead)
                {
                    break;
                }

                yield return WaitFor.FixedUpdate;
                // Rechecked after every wait, so the start clip is cut short when the target dies
                // or leaves the zone.
                continueAttack = IsNeedAttackLoopContinue();
            }
            while (!BattleUnit.IsClipEnded && continueAttack);

            if (continueAttack)
            {
                // The counter starts at zero for each loop, so the cap is five hits per critical.
                attackLoops = 0;
                BattleUnit.PlayClip(clipSpecialIdle, OnMeleeLoopAttackTriggered);

                do
                {
                    if (IsDead)
                    {
                        break;
                    }

                    yield return WaitFor.FixedUpdate;
                    continueAttack = IsNeedAttackLoopContinue();
                }
                while (attackLoops < 5 && continueAttack);

                // Removes the event delegate so the idle clip no longer triggers hits after the
                // loop ends.
                BattleUnit.ClearEventDelegate(clipSpecialIdle);
            }
        }
    }
}
