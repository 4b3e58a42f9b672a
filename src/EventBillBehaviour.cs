/*
 * Drives a hidden minigun unit that appears at intervals, fires at random targets for a set time,
 * then hides again, and ignores incoming attacks. InitHuman hides the sprite and resolves the
 * clips. CoStates then waits five seconds and loops: it idles while the cooldown since the last
 * shooting start runs, otherwise CoSpecialStates plays appear, shoot and disappear in turn. The
 * current stage is kept in action and the visibility in isOnTop. Fire handles each shot in the
 * minigun state. OnBattleEnded stops every coroutine and plays the disappear animation if the unit
 * is still visible.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;
 
 
public class EventBillBehaviour : HumanRangeBehaviour
{
	private const float AwaitingTime        = 3f;
	private const float MinigunMissAreaX    = 100f;
	private int clipAppear;
	private int clipDisappear;
    private bool isOnTop = false;
 
    private SpriteRenderer billSprite;
    /// <summary>
    /// Stage currently run by CoSpecialStates (appear, shoot or disappear);
    /// CoPlayLastActionAndDisappear resumes this same enumerator from where it stopped.
    /// </summary>
    private IEnumerator action;
    private XRayManager.SpecialsType behaviourState;
    protected override int ClipFire => clipFire;
 
    /// <summary>
    /// Setting the state re-reads all three clip hashes from BattleUnit whatever value is assigned,
    /// so the clips are resolved each time InitHuman or CoSpecialStates sets it.
    /// </summary>
    private XRayManager.SpecialsType BehaviourState
    {
        get => behaviourState;
        set
        {
            behaviourState = value;
            clipFire    = BattleUnit.GetClip(ClipData.HashFireMinigun);
            clipAppear = BattleUnit.GetClip(ClipData.HashAppear);
            clipDisappear = BattleUnit.GetClip(ClipData.HashDisappear);
        }
    } 
 
    private int clipFire;
    private float lastShootingTime;
 
    public void InitHuman(UnitTeam team, CreatureTemplate.CreatureType humanType, BattleUnit battleUnit)
    {
        GameController.Instance.BattleEnded += OnBattleEnded;
        SoundManager.Instance.AddBattleAudioChecker(battleUnit.AudioSource, CheckAudioSourcePause);
 
        // float.MinValue makes the first IsOnCooldown check see a huge elapsed time, so the first
        // appearance waits only for the start delay in CoStates.
        lastShootingTime = float.MinValue;
 
        Spawner.SpawnInfo info = new Spawner.SpawnInfo
        {
            Team = team,
            RealType = humanType,
            BattleUnit = battleUnit,
            SpawnLookDirectionX = 1,
        };
 
        InitHuman(info);
 
        billSprite = BattleUnit.Animator.GetComponent<SpriteRenderer>();
        // Starts invisible; DoAppearAction enables the sprite only when the appear clip begins.
        billSprite.enabled = false;
        GameController.Instance.UnitRegister.UnregisterUnit(this);
 
        BehaviourState = XRayManager.SpecialsType.Default;
    }
 
    private bool CheckAudioSourcePause(bool gamePaused)
    {
        // Only in the minigun state does the result follow the pause flag (false while paused);
        // every other state returns true regardless.
        if (behaviourState == XRayManager.SpecialsType.Minigun)
            return !gamePaused;
 
        return true;
    }
 
    #region Main Behaviour
 
    /// <summary>
    /// Restarts the loop from scratch, including its five-second start delay.
    /// </summary>
    private void ReRunDefaultBehaviour()
    {
        StartCoroutine(CoStates());
    }
 
    protected override IEnumerator CoStates()
    {          
        //don't spawn instantly
        var startTime = Time.fixedTime;
        while (Time.fixedTime - startTime < 5f)
            yield return WaitFor.FixedUpdate;
 
        while (true)
        {
            // Example: with a cooldown of 10 and a shooting duration of 3, the next appearance
            // starts once 10 seconds have passed since the previous shooting began, because
            // lastShootingTime is set when shooting starts, not when it ends.
            if (IsOnCooldown())
            {
                yield return WaitFor.FixedUpdate;
                continue;
            }
 
            var specialStates = CoSpecialStates(XRayManager.SpecialsType.Minigun);
            while (specialStates.MoveNext())
                yield return specialStates.Current;
        }
    }
 
    #endregion
 
    private bool IsOnCooldown()
    {
        float cd = WeeklyEventManager.BarricadeLevels.GetBillCooldown();
        return Time.fixedTime - lastShootingTime < cd;
    }
 
    #region Additional Actions
 
    private IEnumerator DoAppearAction(bool isAppear)
    {
        // Stops any sound still playing so it does not carry over into the appear or disappear
        // animation.
        if (BattleUnit.AudioSource.isPlaying)
            BattleUnit.AudioSource.Stop();
 
        if (isAppear)
        {
            billSprite.enabled = true;
            BattleUnit.PlayClip(clipAppear);
            // The do-while yields at least one fixed update before reading IsClipEnded, then keeps
            // waiting until the clip has finished.
            do
            {
                yield return WaitFor.FixedUpdate;
            } while (!BattleUnit.IsClipEnded);
        }
 
        if (!isAppear)
        {
            BattleUnit.PlayClip(clipDisappear);
            do
            {
                yield return WaitFor.FixedUpdate;
            } while (!BattleUnit.IsClipEnded);
 
            // Hidden only after the disappear clip ends, so the animation stays visible while it
            // plays.
            billSprite.enabled = false;
        } 
    } 
    #endregion
 
    private IEnumerator CoPlayLastActionAndDisappear()
    {
        if (behaviourState == XRayManager.SpecialsType.Default)
        {
            // In the Default state the interrupted stage is first run to its end before the
            // disappear clip plays.
            while (action.MoveNext())
                yield return action.Current;
        }
 
        var lastAction = DoAppearAction(false);
        while (lastAction.MoveNext())
            yield return lastAction.Current;
    }
 
    private void OnBattleEnded()
    {
        GameController.Instance.BattleEnded -= OnBattleEnded;
 
        // Stopping all coroutines halts CoStates mid-stage; isOnTop tells whether the sprite is
        // still visible and needs the disappear sequence.
        StopAllCoroutines();
        if (isOnTop)
        {
            isOnTop = false;
            StartCoroutine(CoPlayLastActionAndDisappear());
        }
    }
 
    #region Specials
 
    protected override void Fire(bool spawnBullet, bool playSound = true)
    {
        bool enablePlaySound = BehaviourState != XRayManager.SpecialsType.Minigun;
        // The base call never spawns a bullet. In the minigun state its sound is also suppressed,
        // because the minigun sound is played below instead.
        base.Fire(false, enablePlaySound);
 
        switch (BehaviourState)
        {
            case XRayManager.SpecialsType.Minigun:
                SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayMinigun(BattleUnit.AudioSource));
                // Each shot picks a new random target; a null result becomes a visual miss instead
                // of damage.
                SetTarget(Targeter.GetEventBillRandomTarget());
 
                GameController.Instance.CameraController.ShakeOnBulletShot();
 
                if (Target != null)
                {
                    Attack(WeeklyEventManager.BarricadeLevels.GetBillDamage());
                }
                else
                {
                    FakeMinigunMissedShot();
                }
 
                break;
        }
    }
 
    private void Attack(int weaponDamage)
    {
        if (Target != null && !Target.IsDead)
        {
            int dmgDirX = Targeter.MoveDirectionX;
            AttackManager.DoAttack(this, Target, weaponDamage, DamageType.Range, dmgDirX);
        }
    }
 
    private void FakeMinigunMissedShot()
    {
        //FakeMinigunMissedShot - empty shot
        float baseX = GameController.Instance.ZombieBase.transform.position.x;
        // Example: with the zombie base at x 1000, the hit effect lands between 700 and 1000 in x,
        // at a random road depth with the sprite y offset for that depth.
        float shotX = Random.Range(baseX - 300f, baseX);
        float shotZ = Random.Range(GameController.RoadMinZ, GameController.RoadMaxZ);
        FxBulletHit fx = Instantiate(GameController.Instance.BattleEffects.FxBulletHit);
        fx.transform.position = new Vector3(shotX, ApplySpriteOffsetY.Get(shotZ), shotZ);
    }
 
    #endregion Specials
 
    public override bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
    {
        // Ignores every hit and reports false without touching health.
        return false;
    }
 
    protected override void OnMoralDebuffApplied(bool debuffApplied)
    {
        // Do nothing
    }
 
    #region Special States
 
    private IEnumerator CoSpecialShoot()
    {
        // Recorded at the start of shooting; IsOnCooldown measures from here.
        lastShootingTime = Time.fixedTime;
        float currentSpecialAwaitingTime = 0f;
        int clip = ClipFire;
        BattleUnit.PlayClip(clip, OnShootTriggered);
        do
        {
            // Time is summed per fixed step and the duration is re-read every step; e.g. a
            // duration of 3 with a fixed step of 0.02 runs about 150 steps.
            currentSpecialAwaitingTime += Time.fixedDeltaTime;
            yield return WaitFor.FixedUpdate;
        } while (currentSpecialAwaitingTime < WeeklyEventManager.BarricadeLevels.GetBillShootingDuration());
        // Removes the shot callback registered with the fire clip, so no more shots are triggered
        // after the duration.
        BattleUnit.ClearEventDelegate(clip);
    }
 
    private IEnumerator CoSpecialStates(XRayManager.SpecialsType specialType)
    {
        // If the sprite is still visible from an earlier cycle, it is first put through the
        // disappear sequence before appearing again.
        if (isOnTop)
        {
           isOnTop = false;
           var specialAction = CoPlayLastActionAndDisappear();
           while (specialAction.MoveNext())
               yield return specialAction.Current;
        }
 
        isOnTop = true;
 
        // The state is set before appearing, so the clips are resolved for the appear, fire and
        // disappear stages.
        BehaviourState = specialType;
        action = DoAppearAction(true);       
        while (action.MoveNext())
            yield return action.Current;
        action = CoSpecialShoot();
        while (action.MoveNext())
            yield return action.Current;
        // Cleared before the disappear clip starts, so OnBattleEnded arriving during it does not
        // start another disappear sequence.
        isOnTop = false;
        action = DoAppearAction(false);
        while (action.MoveNext())
            yield return action.Current;
    }
    #endregion
 
    /// <summary>
    /// Empty override, so no gizmos are drawn for this unit.
    /// </summary>
    protected override void OnDrawGizmos()
    {
    }
}
