/*
 * Gives a human unit a self-heal special action. The action plays the special clip, heals a fixed
 * amount on each animation event, and then starts a cooldown. Every change to freeze state, freeze
 * debuff, HP, battle end or the PvP block flag leads to a new availability check. In PvP that
 * check fires the action by itself as soon as it is allowed. Otherwise it turns an on-screen
 * button on or off, and clicking the button asks for the action. A pending action is kept in
 * CustomMainLoopAction, which blocks new requests until the action finishes and clears it.
 */
using UnityEngine;

public class HumanChopperBehaviour : HumanBehaviour
{
    public const int HealEvents = 4;

    /// <summary>
    /// Created only outside PvP, so it stays null in PvP and CheckSpecialAction skips the toggle
    /// there.
    /// </summary>
    private BattleUnitButton button;
    private bool actionOnCooldown;
    private int healPerEvent;
    private int hpForMakeHealAvailable;

    private bool ActionRequested
    {
        get
        {
            return CustomMainLoopAction != null;
        }
    }

    private bool CanHealByHP
    {
        get
        {
            return Creature.HealthPoints.Current <= hpForMakeHealAvailable;
        }
    }

    public override void InitHuman(Spawner.SpawnInfo info)
    {
        base.InitHuman(info);

        // The total heal is Max times ChopperPercentForHeal, split across HealEvents and rounded.
        // For example, Max 200 with a value of 0.4 gives 200 * 0.4 / 4 = 20 per event.
        healPerEvent = Mathf.RoundToInt(Creature.HealthPoints.Max * BattleParams.Instance.ChopperPercentForHeal / (float)HealEvents);
        // The heal only becomes available when the whole heal fits under max HP. With 20 per event
        // this is 200 - 80 = 120, so the unit must be at 120 HP or less.
        hpForMakeHealAvailable = Creature.HealthPoints.Max - healPerEvent * HealEvents;

        // PvP has no button. Instead, a change of the GUI block flag triggers a recheck, which may
        // fire the action.
        if (GameController.Settings.Mode == GameController.Mode.PvP)
        {
            GameController.Instance.PVPBattleGui.BlockedSet += OnPvpBlockSet;
        }
        else
        {
            button = info.BattleUnit.GetBattleUnitButtonInstance(UnitButtonOffset);
            button.Init(BattleUnitButton.Type.Chopper);
            button.Clicked += RequestSpecialAction;
        }

        FreezeEffectChanged += OnFreezeChanged;
        FreezeDebuffActiveChanged += OnFreezeDebuffActiveChanged;
        GameController.Instance.BattleEnded += OnBattleEnded;
        Creature.HealthPoints.Changed += OnHpChanged;

        // Sets the first button state. In PvP this may start the action right away if all
        // conditions already hold.
        CheckSpecialAction();
    }

    private void RequestSpecialAction()
    {
        if (!IsActionRequestAvailable())
        {
            return;
        }

        // Storing the routine makes ActionRequested true. The following CheckSpecialAction
        // therefore sees the action as unavailable and hides the button, and in PvP it does not
        // request a second time.
        CustomMainLoopAction = CustomBehaviourMainLoopAction();
        CheckSpecialAction();
    }

    private System.Collections.IEnumerator CustomBehaviourMainLoopAction()
    {
        // The flag is raised before the clip starts, so the unit cannot be requested again while
        // healing, even after CustomMainLoopAction is cleared at the end.
        actionOnCooldown = true;
        CheckSpecialAction();

        var routine = CoPlayClipOnce(ClipSpecial, SpecialAnimationEvent);

        // The clip routine is stepped by hand, so death stops it partway. Any heal events still
        // left in the clip then never fire.
        while (!IsDead && routine.MoveNext())
        {
            yield return routine.Current;
        }

        // The cooldown runs as its own coroutine. That lets this routine finish now and clear the
        // request while actionOnCooldown still blocks a new one.
        StartCoroutine(StartActionCooldown());

        CustomMainLoopAction = null;
        CheckSpecialAction();
    }

    /// <summary>
    /// The per-event amount assumes the special clip raises this event HealEvents times to give the
    /// full heal.
    /// </summary>
    private void SpecialAnimationEvent()
    {
        Heal(healPerEvent);
    }

    private System.Collections.IEnumerator StartActionCooldown()
    {
        float waitStart = Time.fixedTime;
        float waitDuration = BattleParams.Instance.ChopperHealCooldown;
        float waitEnd = waitStart + waitDuration;

        // The wait is measured in fixed time, so the cooldown follows the physics clock rather
        // than frame time.
        while (Time.fixedTime < waitEnd)
        {
            yield return WaitFor.FixedUpdate;
        }

        actionOnCooldown = false;
        CheckSpecialAction();
    }

    /// <summary>
    /// In PvP this calls RequestSpecialAction, which calls back here once it has stored the action.
    /// That inner call returns early because ActionRequested is now true, so the recursion stops
    /// after one level.
    /// </summary>
    private void CheckSpecialAction()
    {
        if (GameController.Settings.Mode == GameController.Mode.PvP)
        {
            RequestSpecialAction();
        }
        else if (button != null)
        {
            button.Toggle(IsActionRequestAvailable());
        }
    }

    private bool IsActionRequestAvailable()
    {
        // Checks run cheapest and most global first. A missing GameController or a battle that is
        // not in progress blocks the action before any unit state is read.
        if (GameController.Instance == null || GameController.Instance.BattleState != GameController.BattleStateEnum.InProgress)
        {
            return false;
        }

        if (ActionRequested)
        {
            return false;
        }

        if (IsFrozen)
        {
            return false;
        }

        if (FreezeDebuffActive)
        {
            return false;
        }

        if (IsDead)
        {
            return false;
        }

        if (actionOnCooldown)
        {
            return false;
        }

        if (!CanHealByHP)
        {
            return false;
        }

        if (GameController.Settings.Mode == GameController.Mode.PvP)
        {
            if (GameController.Instance.PVPBattleGui.Blocked)
            {
                return false;
            }
        }

        return true;
    }

    private void OnFreezeChanged(ICommonBehaviour unit)
    {
        CheckSpecialAction();
    }

    private void OnFreezeDebuffActiveChanged()
    {
        CheckSpecialAction();
    }

    private void OnBattleEnded()
    {
        CheckSpecialAction();
    }

    private void OnHpChanged()
    {
        CheckSpecialAction();
    }

    private void OnPvpBlockSet()
    {
        CheckSpecialAction();
    }

    protected override void OnMeleeAttackTriggered()
    {
        base.OnMeleeAttackTriggered();

        if (IsNextAttackCritical)
        {
            // On a critical hit, a dust effect spawns 38 units ahead of the unit in its current
            // move direction.
            var shift = new Vector3(Targeter.MoveDirectionX * 38, 0, 0);
            var xyz = XYZ + shift;
            Instantiate(GameController.Instance.BattleEffects.FxDustExplosion, xyz, Quaternion.identity);
        }
    }

    protected override void Die()
    {
        // Rechecks before base death handling runs, so the button state is updated as the unit
        // dies.
        CheckSpecialAction();

        base.Die();
    }

    private void OnDestroy()
    {
        // Only the GameController events need removing here. The other handlers are attached to
        // this unit's own events and its creature's HP.
        if (GameController.Instance != null)
        {
            GameController.Instance.BattleEnded -= OnBattleEnded;
            if (GameController.Instance.PVPBattleGui != null)
                GameController.Instance.PVPBattleGui.BlockedSet -= OnPvpBlockSet;
        }
    }
}
