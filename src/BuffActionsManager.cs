/*
 * Runs the three battle buffs that the player starts from the buff panel, one at a time. The
 * constructor builds a BuffState per buff type, subscribes to unit, battle-end and panel events,
 * and starts a staggered pass that applies the team damage buff to existing left units. A click
 * starts a buff through ActivateBuff, which turns on its effect. FixedUpdate then deactivates the
 * buff once its timer runs out and raises BuffExpired. The water-drop buff hooks Game.Updated, and
 * Dispose removes every subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuffActionsManager : IDisposable
{
	/// <summary>
	/// Tracks one buff type's timer and use count. A zero in-game duration means the buff counts as
	/// active at all times, and it then never expires.
	/// </summary>
	private class BuffState
	{
		private float inGameDuration;

		/// <summary>
		/// Starting at float.MinValue keeps a buff with nonzero duration inactive until Activate
		/// sets a real start time.
		/// </summary>
		private float startTime = float.MinValue;

		public BuffManager.Type BuffType { get; private set; }

		public bool IsActive
		{
			get
			{
				return inGameDuration == 0f || Time.fixedTime < startTime + inGameDuration;
			}
		}

		public TimeSpan TimeRemaining
		{
			get
			{
				return TimeSpan.FromSeconds(Math.Max(0f, startTime + inGameDuration - Time.fixedTime));
			}
		}

		public int UseCount { get; private set; }

		public BuffState(BuffManager.Type type, int buffLevel)
		{
			BuffType = type;
			inGameDuration = BuffManager.Instance.GetBuffRankDependentValue(type, BuffManager.RankDependentType.InGameDuration, buffLevel);
		}

		/// <summary>
		/// Throws when a timed buff is re-activated while running. It also throws when a duration
		/// that is not positive leaves the buff inactive right after its start time is set. Only a
		/// successful start counts as a use.
		/// </summary>
		public void Activate()
		{
			if (IsActive && inGameDuration != 0f)
			{
				throw new InvalidOperationException("buff is already active");
			}
			startTime = Time.fixedTime;
			if (!IsActive)
			{
				throw new InvalidOperationException("failed to activate buff");
			}
			UseCount++;
		}
	}

	private BuffPanel_v2 buffPanel;

	private List<ICommonBehaviour> unitsBuffedWithEnhancedTeam = new List<ICommonBehaviour>();

	/// <summary>
	/// Index i holds the state of (BuffManager.Type)i, so lookups cast the type to int.
	/// </summary>
	private List<BuffState> buffStates = new List<BuffState>(3);

	private float nextGainTime;

	private bool isWaterDropEnabled;

	private int waterAmountPerDrop;

	private float waterDropInterval;

	public IEnumerable<KeyValuePair<BuffManager.Type, int>> UsedBattleBuffs
	{
		get
		{
			return buffStates.Select((BuffState s) => new KeyValuePair<BuffManager.Type, int>(s.BuffType, s.UseCount));
		}
	}

	public BuffManager.Type ActiveBuff { get; private set; }

	public event Action<BuffManager.Type> BuffExpired = delegate
	{
	};

	public BuffActionsManager(BuffPanel_v2 buffPanel)
	{
		this.buffPanel = buffPanel;
		ActiveBuff = BuffManager.Type.None;
		waterAmountPerDrop = BattleParams.Instance.WaterBuffDropAmount;
		waterDropInterval = BuffManager.Instance.GetBuffRankDependentValue(BuffManager.Type.ImprovedGenerator, BuffManager.RankDependentType.Value, -1);
		int level = BuffManager.Instance.Level;
		for (int i = 0; i < 3; i++)
		{
			BuffManager.Type type = (BuffManager.Type)i;
			buffStates.Add(new BuffState(type, level));
		}
		GameController.Instance.UnitRegister.LeftUnitAdded += OnLeftUnitAdded;
		GameController.Instance.UnitRegister.LeftUnitRemoved += OnLeftUnitRemoved;
		GameController.Instance.BattleEnded += OnBattleEnded;
		buffPanel.BuffButtonClicked += OnBuffClicked;
		// Runs the team-buff pass at once, so a zero-duration state at index 0, which is always
		// active, applies to the units already present.
		GameController.Instance.StartCoroutine(BuffUnits());
	}

	public void Dispose()
	{
		if (GameController.Instance != null)
		{
			GameController.Instance.UnitRegister.LeftUnitAdded -= OnLeftUnitAdded;
			GameController.Instance.UnitRegister.LeftUnitRemoved -= OnLeftUnitRemoved;
			GameController.Instance.BattleEnded -= OnBattleEnded;
		}
		buffPanel.BuffButtonClicked -= OnBuffClicked;
		SetWaterDropEnabled(false);
	}

	/// <summary>
	/// Needs to be called each fixed step. A buff whose state never stops being active is never
	/// deactivated here.
	/// </summary>
	public void FixedUpdate(float fixedDeltaTime)
	{
		if (ActiveBuff != BuffManager.Type.None && !buffStates[(int)ActiveBuff].IsActive)
		{
			DeactivateBuff(ActiveBuff);
		}
	}

	public bool IsUnitBuffedWithEnhancedTeam(ICommonBehaviour unit)
	{
		return unitsBuffedWithEnhancedTeam.Contains(unit);
	}

	private bool IsBuffStartAvailable()
	{
		// Only one buff may run at a time, and only while the battle is in progress.
		if (GameController.Instance.BattleState != GameController.BattleStateEnum.InProgress || ActiveBuff != BuffManager.Type.None)
		{
			return false;
		}
		return true;
	}

	private void OnBuffClicked(BuffManager.Type buffType)
	{
		if (IsBuffStartAvailable())
		{
			BuffManager.Instance.AddBuffToStorage(buffType, -1);
			ActivateBuff(buffType);
		}
	}

	public void ActivateBuff(BuffManager.Type buffType)
	{
		buffPanel.AnimateClickedBuff(buffType);
		ActiveBuff = buffType;
		buffStates[(int)buffType].Activate();
		switch (buffType)
		{
		case BuffManager.Type.ImprovedGenerator:
			SetWaterDropEnabled(true);
			break;
		case BuffManager.Type.EnhancedTeam:
			GameController.Instance.StartCoroutine(BuffUnits());
			break;
		case BuffManager.Type.EnergyDrink:
			GameController.Instance.CooldownManager.SetBuffActive(true);
			break;
		}
	}

	private void DeactivateOnBuffAppearanceEffectCompleted(BuffManager.Type type)
	{
		DeactivateBuff(type);
	}

	/// <summary>
	/// Throws when the type is not the running buff, and for types without a case. BuffExpired
	/// fires only after the effect has been turned off.
	/// </summary>
	private void DeactivateBuff(BuffManager.Type buffType)
	{
		if (ActiveBuff != buffType)
		{
			throw new InvalidOperationException(buffType.ToString() + " " + ActiveBuff);
		}
		ActiveBuff = BuffManager.Type.None;
		switch (buffType)
		{
		case BuffManager.Type.ImprovedGenerator:
			SetWaterDropEnabled(false);
			break;
		case BuffManager.Type.EnhancedTeam:
			break;
		case BuffManager.Type.EnergyDrink:
			GameController.Instance.CooldownManager.SetBuffActive(false);
			break;
		default:
			throw new InvalidOperationException(buffType.ToString());
		}
		this.BuffExpired(buffType);
	}

	/// <summary>
	/// Re-entering the same state is a no-op, so the Updated handler is never added twice. The
	/// first drop comes one second after enabling.
	/// </summary>
	private void SetWaterDropEnabled(bool isEnabled)
	{
		if (isWaterDropEnabled == isEnabled)
		{
			return;
		}
		if (isEnabled)
		{
			Game.Instance.Updated += OnUpdated;
			nextGainTime = Time.fixedTime + 1f;
		}
		else
		{
			Game.Instance.Updated -= OnUpdated;
		}
		isWaterDropEnabled = isEnabled;
	}

	private void OnUpdated()
	{
		// Adding the interval to the scheduled time, rather than to the current time, keeps drops
		// on a fixed cadence. At most one drop happens per update even when behind.
		if (nextGainTime <= Time.fixedTime)
		{
			nextGainTime += waterDropInterval;
			DropOneWater();
		}
	}

	private void DropOneWater()
	{
		FxLoot fxLoot = UnityEngine.Object.Instantiate(GameController.Instance.BattleEffects.FxLoot);
		Vector3 position = new Vector3(0f, 0f, 0f);
		// x spans the road between the two bases with a 20-unit margin on each side. The +1 makes
		// maxX reachable, since the integer Range excludes its upper bound.
		int minX = (int)GameController.Instance.LeftTeam.Base.Right + 20;
		int maxX = (int)GameController.Instance.RightTeam.Base.Left - 20;
		position.x = UnityEngine.Random.Range(minX, maxX + 1);
		position.z = UnityEngine.Random.Range(GameController.RoadMinZ, GameController.RoadMaxZ);
		fxLoot.Init(BattleLoot.InBattleItemType.Water, waterAmountPerDrop);
		fxLoot.transform.position = position;
	}

	/// <summary>
	/// Iterates a snapshot so additions and removals during the yields don't break enumeration,
	/// then rechecks membership and death. Units are buffed half a second apart, and the pass stops
	/// once the battle leaves the in-progress state.
	/// </summary>
	private IEnumerator BuffUnits()
	{
		List<ICommonBehaviour> list = GameController.Instance.UnitRegister.LeftUnits.ToList();
		foreach (ICommonBehaviour unit in list)
		{
			if (GameController.Instance.BattleState != GameController.BattleStateEnum.InProgress)
			{
				break;
			}
			if (!GameController.Instance.UnitRegister.LeftUnits.Contains(unit))
			{
				continue;
			}
			if (unit.IsDead)
			{
				continue;
			}
			OnLeftUnitAdded(unit);
			float endTime = Time.fixedTime + 0.5f;
			while (Time.fixedTime < endTime)
			{
				yield return WaitFor.FixedUpdate;
			}
		}
	}

	/// <summary>
	/// Called both by the add event and by the BuffUnits pass. The already-buffed check prevents
	/// stacking the damage bonus twice on one unit.
	/// </summary>
	private void OnLeftUnitAdded(ICommonBehaviour beh)
	{
		CommonUnitBehaviour commonUnitBehaviour = beh as CommonUnitBehaviour;
		if (!(commonUnitBehaviour == null))
		{
			BuffState buffState = buffStates[0];
			if (buffState.IsActive && !IsUnitBuffedWithEnhancedTeam(commonUnitBehaviour))
			{
				ApplyEnhancedTeam(commonUnitBehaviour);
			}
		}
	}

	private void OnLeftUnitRemoved(ICommonBehaviour beh)
	{
		if (beh is CommonUnitBehaviour)
		{
			CommonUnitBehaviour commonUnitBehaviour = (CommonUnitBehaviour)beh;
			commonUnitBehaviour.BattleUnit.StopMoraleIndication(FearAndRageAnimation.AnimationType.Rage);
			unitsBuffedWithEnhancedTeam.Remove(beh);
		}
	}

	/// <summary>
	/// Adds the bonus to melee damage and, when the unit has a weapon, to weapon damage, each
	/// computed from its current value.
	/// </summary>
	private void ApplyEnhancedTeam(CommonUnitBehaviour unit)
	{
		DoBuffEffect(unit, BuffManager.Type.EnhancedTeam);
		unitsBuffedWithEnhancedTeam.Add(unit);
		float buffCoeff = BuffManager.Instance.GetBuffCoeff(BuffManager.Type.EnhancedTeam);
		CreatureInstance creature = unit.Creature;
		int buffDelta = GetBuffDelta(creature.MeleeDamage.Value, buffCoeff);
		creature.MeleeDamage.Value += buffDelta;
		if (creature.Weapon != null)
		{
			buffDelta = GetBuffDelta(creature.Weapon.Damage.Value, buffCoeff);
			creature.Weapon.Damage.Value += buffDelta;
		}
	}

	private void DoBuffEffect(CommonUnitBehaviour unit, BuffManager.Type buffType)
	{
		unit.BattleUnit.StartMoraleIndication(FearAndRageAnimation.AnimationType.Rage);
		FxBuff fxBuff = UnityEngine.Object.Instantiate(GameController.Instance.BattleEffects.FxBuff);
		fxBuff.transform.SetParent(unit.BattleUnit.SpriteContainer.transform, false);
		fxBuff.Init(buffType, true, 1f);
	}

	private void OnBattleEnded()
	{
		RemoveBuffIndications();
	}

	private void RemoveBuffIndications()
	{
		foreach (ICommonBehaviour leftUnit in GameController.Instance.UnitRegister.LeftUnits)
		{
			CommonUnitBehaviour commonUnitBehaviour = leftUnit as CommonUnitBehaviour;
			if (commonUnitBehaviour != null)
			{
				commonUnitBehaviour.BattleUnit.StopMoraleIndication(FearAndRageAnimation.AnimationType.Rage);
			}
		}
	}

	private int GetBuffDelta(int param, float buffCoeff)
	{
		// Rounds up the extra portion: damage 10 with a coefficient of 1.25 gives ceil(2.5) = 3
		// added.
		return Mathf.CeilToInt((float)param * (buffCoeff - 1f));
	}

	public TimeSpan GetRemainingTime(BuffManager.Type buffCalled)
	{
		return buffStates[(int)buffCalled].TimeRemaining;
	}
}
