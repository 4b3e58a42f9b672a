using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fighting creature on the battlefield, zombie or human: its stats, clips, targeting and moves,
/// its melee strikes, the hits it takes, its death and its resurrection.
/// </summary>
public abstract class CommonUnitBehaviour : CommonBehaviour, ICommonBehaviour, NoiseManager.INoiseEntity
{
    public enum ResurrectType
    {
        None,
        Normal,
        Resurrect,
        Corpse,
        Special
    }

    /// <summary>
    /// A unit further than this from the middle of the field along x has left the battlefield.
    /// </summary>
    private const float BattlefieldHalfWidth = 700f;

    private const float ExtraMoveDistance = 20f;

    private readonly TimelessWhileChecker timelessWhileChecker = new TimelessWhileChecker();
    private CreatureInstance creature;
    private bool isDead;
    private bool enteredClickableZone;

    public BattleUnit BattleUnit { get; set; }

    public CreatureInstance Creature
    {
        get { return creature; }
        protected set
        {
            creature = value;
            Width = creature.Template.Width;
            Depth = 0f;
        }
    }

    public CreatureTemplate.CreatureType CreatureType
    {
        get { return creature != null ? creature.Template.UnitId : CreatureTemplate.CreatureType.None; }
    }

    /// <summary>
    /// The type whose looks the unit wears.
    /// </summary>
    public CreatureTemplate.CreatureType VisualType
    {
        get { return BattleUnit != null ? BattleUnit.CreatureType : CreatureType; }
    }

    public UnitRandomizer Randomizer { get; protected set; }

    public UnitTargeter Targeter { get; } = new UnitTargeter();

    public UnitMover UnitMover { get; } = new UnitMover();

    public NoiseManager.NoiseEmitter NoiseEmitter { get; set; }

    public ICommonBehaviour Target { get; private set; }

    public bool IsDead
    {
        get { return isDead || (creature != null && creature.HealthPoints.Current <= 0); }
    }

    public bool IsFrozen { get; private set; }

    public bool Disintegrated { get; private set; }

    public int ResurrectCounter { get; protected set; }

    /// <summary>
    /// The direction of the blow that killed the unit.
    /// </summary>
    public int FatalDamageDirectionX { get; private set; }

    /// <summary>
    /// Whether the unit is on screen, where the player can collect what it drops.
    /// </summary>
    public bool InClickableZone
    {
        get
        {
            var camera = Camera.main;
            if (camera == null)
            {
                return false;
            }
            var p = camera.WorldToViewportPoint(XYZ);
            return p.x >= 0f && p.x <= 1f;
        }
    }

    public UnitRandomizer.Bonus SpawnBonus { get; private set; }

    public override Vector3 Scale
    {
        get { return BattleUnit != null ? BattleUnit.SpriteScale : transform.localScale; }
    }

    protected int SpawnLookDirectionX { get; set; }

    protected ResurrectType ResType { get; set; }

    protected bool DenyStartMainCoroutineOnInit { get; set; }

    protected bool IsImmortal { get; set; }

    protected bool IsAttackingMeleeTarget { get; set; }

    protected bool IsNextAttackCritical { get; set; }

    protected int ClipIdle { get; set; }

    protected int ClipMeleeCritical { get; set; }

    protected List<int> MeleeAttackClips { get; } = new List<int>();

    protected virtual int ClipSpecial
    {
        get { return BattleUnit.GetClip(ClipData.HashSpecial); }
    }

    protected int Agility
    {
        get { return creature.Agility; }
    }

    protected int Aggression
    {
        get { return creature.Aggression; }
    }

    /// <summary>
    /// How far beyond its melee zone the unit takes an enemy on: it walks up that last bit before
    /// striking.
    /// </summary>
    protected float ExtraMoveX
    {
        get { return ExtraMoveDistance; }
    }

    /// <summary>
    /// The front of the left team's base; the bus zone lies left of it.
    /// </summary>
    protected float BusStartPointX
    {
        get
        {
            var leftBase = GameController.Instance.LeftTeam != null ? GameController.Instance.LeftTeam.Base : null;
            return leftBase != null ? leftBase.Right : float.MinValue;
        }
    }

    protected bool CanRest
    {
        get { return ClipIdle != 0; }
    }

    protected bool IsInsideOwnBase
    {
        get
        {
            var ownBase = GetTeamBase(Team);
            return ownBase != null && XYZ.x >= ownBase.Left && XYZ.x <= ownBase.Right;
        }
    }

    protected bool IsEnemyBaseReached
    {
        get
        {
            if (Team != UnitTeam.Left && Team != UnitTeam.Right)
            {
                return false;
            }
            var enemyBase = GameController.Instance.GetOtherTeam(Team).Base;
            return enemyBase != null && !enemyBase.IsDead && Targeter.IsTargetInMeleeZone(enemyBase, ExtraMoveX);
        }
    }

    public float GetResist(DamageType damageType)
    {
        return creature.Template.GetResist(damageType);
    }

    public virtual IEnumerable<ICommonBehaviour> GetTargets()
    {
        return GameController.Instance.UnitRegister.GetUnitsForOtherTeam(Team);
    }

    /// <summary>
    /// Keeps what the spawner says about the unit's past; the subclass then sets the unit up.
    /// </summary>
    public virtual void SpawnerInitialization(Spawner.SpawnInfo info)
    {
        ResurrectCounter = info.ResurrectCounter;
        SpawnBonus = info.Bonus;
    }

    /// <summary>
    /// Records the hit and tells the register; the subclass has already applied it. True when the
    /// unit is dead.
    /// </summary>
    public virtual bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
    {
        if (IsDead)
        {
            FatalDamageDirectionX = dmgDirX;
        }
        GameController.Instance.UnitRegister.RaiseUnitWasAttacked(dealer, this, damage, dmgType, dmgDirX, options);
        return IsDead;
    }

    public virtual void ClipChangingCallback(int clip)
    {
    }

    public void SetFrozen(bool frozen)
    {
        if (IsFrozen == frozen)
        {
            return;
        }
        IsFrozen = frozen;
        OnFrozenChanged();
    }

    public void SetMoralDebuff(bool applied)
    {
        OnMoralDebuffApplied(applied);
    }

    /// <summary>
    /// Turns the unit at once into a new creature of the type, which rises where it stands; the
    /// unit itself leaves no corpse.
    /// </summary>
    public void ConvertTo(CreatureTemplate.CreatureType type, int resurrectCounter)
    {
        if (isDead)
        {
            return;
        }
        MarkDisintegrated();
        isDead = true;
        OnDeath();

        UnitTeam team = GameController.Settings.Mode == GameController.Mode.Campaign
            ? CorpseManager.GetSpawnTeamCampaignMission(type)
            : Team;
        GameController.Instance.GetTeam(team).Spawner.SpawnUnit(type, XYZ.x, XYZ.z, Targeter.MoveDirectionX,
            BattleUnit.ColorController.GetRealBlendColor(), ResurrectType.None, resurrectCounter);
        GameController.Instance.UnitRegister.RaiseUnitDied(this);
        Destroy();
    }

    public override void Destroy()
    {
        GameController.Instance.UnitRegister.UnregisterUnit(this);
        base.Destroy();
    }

    protected void MarkDisintegrated()
    {
        Disintegrated = true;
    }

    protected virtual void InitAnimationClips()
    {
        MeleeAttackClips.Clear();
        foreach (int hash in new[] { ClipData.HashMelee, ClipData.HashMelee2 })
        {
            if (BattleUnit.GetClip(hash) != 0)
            {
                MeleeAttackClips.Add(hash);
            }
        }
        ClipIdle = BattleUnit.GetClip(ClipData.HashIdle);
        ClipMeleeCritical = BattleUnit.GetClip(ClipData.HashMeleeCritical);
    }

    protected int GetRandomMeleeAttackClip()
    {
        return MeleeAttackClips.Count > 0 ? MeleeAttackClips[UnityEngine.Random.Range(0, MeleeAttackClips.Count)] : 0;
    }

    protected void CreateHealthBar()
    {
        var go = new GameObject("HealthBar");
        go.transform.SetParent(transform, false);
        go.transform.localPosition = new Vector3(0, 90, 0);
        HealthBar = go.AddComponent<FxHealthBar>();
        HealthBar.Init(creature.HealthPoints, false, true);
    }

    protected virtual bool SetTarget(ICommonBehaviour newTarget)
    {
        bool changed = Target != newTarget;
        if (changed)
        {
            IsAttackingMeleeTarget = false;
        }
        Target = newTarget;
        return changed;
    }

    protected void ClearTarget()
    {
        SetTarget(null);
    }

    /// <summary>
    /// The melee strike: the melee damage to the target, and to the enemies in the AoE around it.
    /// </summary>
    protected void Attack(bool isCritical)
    {
        var target = Target;
        if (target == null || target.IsDead)
        {
            return;
        }
        var aoeTargets = Targeter.AoeRadius > 0f ? Targeter.GetAoeTargets(target) : new List<ICommonBehaviour>();
        Strike(target, isCritical);
        foreach (var t in aoeTargets)
        {
            Strike(t, isCritical);
        }
    }

    private void Strike(ICommonBehaviour target, bool isCritical)
    {
        var damage = creature.MeleeDamage;
        AttackManager.DoAttack(this, target, damage.Value, damage.Type, Targeter.MoveDirectionX,
            o => o[AttackOption.Critical] = isCritical);
    }

    protected IEnumerator CoIdle(int clip)
    {
        return CoPlayClipOnce(clip);
    }

    /// <summary>
    /// Plays the clip to its end (or the unit's death), with the callback at its events.
    /// </summary>
    protected IEnumerator CoPlayClipOnce(int clip, Action callback = null)
    {
        BattleUnit.PlayClip(clip, callback);
        do
        {
            yield return WaitFor.FixedUpdate;
        }
        while (!IsDead && !BattleUnit.IsClipEnded);
        BattleUnit.ClearEventDelegate(clip);
    }

    /// <summary>
    /// Walks up to the target if it is only within the extra reach, faces it, and unless the
    /// Aggression roll passes, does the before-attack action first.
    /// </summary>
    protected IEnumerator CoBeforeMeleeAttack(int clipIdle)
    {
        var target = Target;
        if (target != null && !Targeter.IsTargetInMeleeZone(target, 0f))
        {
            BattleUnit.PlayClip(BattleUnit.GetClip(ClipData.HashMove));
            while (!IsDead && !target.IsDead && !Targeter.IsTargetInMeleeZone(target, 0f) && Targeter.IsTargetInMeleeZone(target, ExtraMoveX))
            {
                UnitMover.MoveForward();
                yield return WaitFor.FixedUpdate;
            }
        }
        BattleUnit.SpriteScale = new Vector3(Targeter.MoveDirectionX, 1, 1);
        if (UnityEngine.Random.Range(0, 100) >= Aggression)
        {
            var e = CoDoActionBeforeAttack(clipIdle);
            while (e.MoveNext())
            {
                yield return e.Current;
            }
        }
    }

    protected virtual IEnumerator CoDoActionBeforeAttack(int clipWait)
    {
        return CoIdle(clipWait);
    }

    /// <summary>
    /// The rising of a resurrected unit: its clip, while it can't be hurt.
    /// </summary>
    protected IEnumerator ProcessResurrect(int clip)
    {
        IsImmortal = true;
        var e = CoPlayClipOnce(clip);
        while (e.MoveNext())
        {
            yield return e.Current;
        }
        IsImmortal = false;
    }

    protected virtual void ResurrectActions()
    {
    }

    /// <summary>
    /// The unit is dead: it leaves the register and the target lists, and its kill is told.
    /// </summary>
    protected virtual void Die()
    {
        isDead = true;
        OnDeath();
    }

    /// <summary>
    /// Plays the death clip, with OnDieAnimEvent at its events; then the unit's body gives way to
    /// its corpse.
    /// </summary>
    protected IEnumerator CoDie(int clip)
    {
        BattleUnit.SpriteScale = GetDieAnimationScaleX();
        BattleUnit.PlayClip(clip, OnDieAnimEvent);
        do
        {
            yield return WaitFor.FixedUpdate;
        }
        while (!BattleUnit.IsClipEnded);
        BattleUnit.ClearEventDelegate(clip);

        GameController.Instance.UnitRegister.RaiseUnitDied(this);
        Destroy();
    }

    protected virtual void OnDieAnimEvent()
    {
    }

    protected virtual Vector3 GetDieAnimationScaleX()
    {
        int dir = FatalDamageDirectionX != 0 ? -FatalDamageDirectionX : Targeter.MoveDirectionX;
        return new Vector3(dir, 1, 1);
    }

    protected virtual void OnMoralDebuffApplied(bool debuffApplied)
    {
        if (debuffApplied)
        {
            BattleUnit.StartMoraleIndication(FearAndRageAnimation.AnimationType.Fear);
        }
        else
        {
            BattleUnit.StopMoraleIndication(FearAndRageAnimation.AnimationType.Fear);
        }
    }

    protected virtual void OnFrozenChanged()
    {
    }

    protected void CheckTimelessWhileInMainCoroutine()
    {
        timelessWhileChecker.CheckTimelessWhile(() => name);
    }

    protected bool IsAwayFromBattlefield()
    {
        return Mathf.Abs(XYZ.x) > BattlefieldHalfWidth;
    }

    /// <summary>
    /// A hit on a shield gives sparks.
    /// </summary>
    protected bool NeedSparkSpawn(DamageType dmgType)
    {
        return creature.HealthPoints.ShieldCurrent > 0 && dmgType != DamageType.Explosion;
    }

    protected int ApplyResistToDamage(ICommonBehaviour dealer, DamageType dmgType, int damage)
    {
        return Mathf.RoundToInt(damage * (1f - GetResist(dmgType)));
    }

    protected void SpawnBloodSplashAndCritText(int dmgDirX)
    {
        SpawnText("Crit!", true, new Vector3(20 * dmgDirX, 80, 0));
    }

    protected void SpawnDamageEffect(ICommonBehaviour dealer, int dmgDirX, int damage, DamageType dmgType, bool canSpawnSpark)
    {
        if (canSpawnSpark && damage > 0)
        {
            var spark = Instantiate(GameController.Instance.BattleEffects.FxBigSpark, GameController.Instance.EffectsParent, false);
            spark.transform.position = XYZ + new Vector3(-10 * dmgDirX, 40, 0);
        }
    }

    protected void SpawnDamageText(int damage, DamageType dmgType, bool isCritical, ICommonBehaviour dealer)
    {
        SpawnText(damage.ToString(), isCritical, new Vector3(0, 60, 0));
    }

    private void SpawnText(string text, bool isCritical, Vector3 offset)
    {
        var fx = Instantiate(GameController.Instance.BattleEffects.FxDamageText, GameController.Instance.EffectsParent, false);
        fx.transform.position = XYZ + offset;
        fx.Init(text, isCritical);
    }

    protected virtual void FixedUpdate()
    {
        if (!enteredClickableZone && creature != null && !IsDead && InClickableZone)
        {
            enteredClickableZone = true;
            Events.Instance.EnteredInClickableZone(this);
        }
    }

    private void OnDeath()
    {
        ClearTarget();
        Events.Instance.RaiseUnitReceivedFatalDamage(this);
        GameController.Instance.UnitRegister.UnregisterUnit(this);
        Events.Instance.RaiseUnitKilled(this);
    }

    private static CommonBaseBehaviour GetTeamBase(UnitTeam team)
    {
        if (team != UnitTeam.Left && team != UnitTeam.Right)
        {
            return null;
        }
        return GameController.Instance.GetTeam(team).Base;
    }
}
