/*
 * Zombie that runs forward at a slow randomized speed instead of resting. When a charger target
 * lies within 300 units ahead, it runs the CoTargetFound hook once and cries, which switches it to
 * a faster speed, shows the cry effect and plays a sound. A melee target found first gets it
 * attacking straight away, and after every attack it drops back to slow. DidCry is set only on the
 * distance path. As a result, a witch that meets melee targets before crying runs CoTargetFound
 * before each of those attacks. Unlike the base loop, this one never changes direction for a
 * forced target.
 */
using System.Collections;
using UnityEngine;

public class WitchBehaviour : ZombieBehaviour
{
    private bool DidCry { get; set; }
    private FxDustExplosion cry;

    protected bool IsRunningFast { get; set; }
    protected int ClipRunSlow { get; set; }
    protected int ClipRunFast { get; set; }
    protected float SpeedSlowPPS { get; set; }
    protected float SpeedFastPPS { get; set; }
    protected bool IgnoreRunToBase { get; set; }
    protected bool CanWalk { get; set; }

    protected override void CustomZombieInit()
    {
        // CustomZombieInit runs after the common init, so BattleUnit and Targeter are already set
        // up here.
        ClipRunSlow = BattleUnit.GetClip(ClipData.HashMove);
        ClipRunFast = BattleUnit.GetClip(ClipData.HashMove2);
        // Base speeds of 110 and 200 are each passed through the unit randomizer, so witches vary
        // slightly.
        SpeedSlowPPS = UnitRandomizer.GetRandomizedMoveSpeed(110f, false);
        SpeedFastPPS = UnitRandomizer.GetRandomizedMoveSpeed(200f, false);
        cry = Instantiate(GameController.Instance.BattleEffects.WitchCry);
        // Parenting without keeping world position makes the cry effect follow the sprite
        // container with its prefab-local placement.
        cry.transform.SetParent(BattleUnit.SpriteContainer.transform, false);
        BattleUnit.SpriteScale = new Vector3(Targeter.MoveDirectionX, 1, 1);
        Slow();
        BattleUnit.PlayClip(ClipRunSlow);
        IgnoreRunToBase = true;
        // While CanWalk is false, CoRun always takes the run branch: it keeps the move clip
        // playing and moves forward each physics step.
        CanWalk = false;
    }

    protected override IEnumerator CoMain()
    {
        var e = CoBeforeMainLoop();
        while (e.MoveNext())
        {
            yield return e.Current;
        }

        while (!IsDead)
        {
            CheckTimelessWhileInMainCoroutine();

            if (Target != null && Target.IsDead)
            {
                ClearTarget();
            }
            // The current target is kept only while the witch is mid-attack and the target is
            // still in the melee zone; otherwise a new melee target is looked up.
            var hasMeleeTarget = IsAttackingMeleeTarget && Target != null && Targeter.IsTargetInMeleeZone(Target, ExtraMoveX);
            if (!hasMeleeTarget)
            {
                var newMeleeTarget = Targeter.GetMeleeTarget(Target, ExtraMoveX);
                if (newMeleeTarget != null)
                {
                    SetTarget(newMeleeTarget);
                    hasMeleeTarget = true;
                }
            }
            if (hasMeleeTarget)
            {
                if (!DidCry)
                {
                    var targetFoundCo = CoTargetFound();
                    while (targetFoundCo.MoveNext())
                    {
                        yield return targetFoundCo.Current;
                    }
                }

                var attackCo = CoAttack();
                while (attackCo.MoveNext())
                {
                    yield return attackCo.Current;
                }
                // Any attack resets the run speed to slow, and DidCry stays as it was, so a witch
                // that already cried never cries or speeds up again.
                Slow();
                continue;
            }

            if (!DidCry && HasTargetOnDist())
            {
                var targetFoundCo = CoTargetFound();
                while (targetFoundCo.MoveNext())
                {
                    yield return targetFoundCo.Current;
                }
                DidCry = true;
                Cry();
            }
            int clipRun = IsRunningFast ? ClipRunFast : ClipRunSlow;
            e = CoRun(clipRun);
            // In the run branch CoRun yields once, so this loop checks targets again on every
            // physics step.
            while (!IsDead && e.MoveNext())
            {
                yield return e.Current;
            }

            if (IsAwayFromBattlefield())
            {
                Destroy();
                yield break;
            }
        }
    }

    protected virtual IEnumerator CoTargetFound()
    {
        // Finishes at once; it exists as a step to override before the cry or an attack.
        yield break;
    }

    protected void Slow()
    {
        IsRunningFast = false;
        Creature.Speed.SetCustomSpeed(SpeedSlowPPS);
    }

    protected virtual void Cry()
    {
        IsRunningFast = true;
        Creature.Speed.SetCustomSpeed(SpeedFastPPS);
        cry.gameObject.SetActive(true);
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.WitchCry(BattleUnit.AudioSource));
    }

    bool HasTargetOnDist()
    {
        const float distance = 300f;
        // IgnoreRunToBase is true from init, and it is passed through to the charger lookup
        // together with the 300-unit reach.
        if (Targeter.ChargerHasTargetsOnWay(distance, IgnoreRunToBase))
        {
            return true;
        }
        return false;
    }

    IEnumerator CoRun(int clip)
    {
        // Idling and walking happen only when walking is enabled and the witch has not cried;
        // otherwise it runs.
        if (CanWalk && !IsRunningFast)
        {
            if (!NeedWalk())
            {
                var e = CoPlayClipOnce(ClipIdle);
                while (e.MoveNext())
                {
                    yield return e.Current;
                }
            }
            else
            {
                var e = CoWalk();
                while (e.MoveNext())
                {
                    yield return e.Current;
                }
                if (IsAwayFromBattlefield())
                {
                    Destroy();
                    yield break;
                }
            }
        }
        else
        {
            if (!BattleUnit.IsPlayingClip(clip))
            {
                BattleUnit.PlayClip(clip);
            }
            UnitMover.MoveForward();
            yield return WaitFor.FixedUpdate;
        }
    }
}
