/*
 * Pushes units aside when they take damage. On UnitWasAttacked it checks the damage type and the
 * target, then takes the push strength from the template of the dealer, or of a human item named
 * in the attack options. ApplyPushTo then tweens the unit along x while FreezeManager holds it.
 * Each unit has at most one push tween, and a new push, the tween finishing or the unit dying ends
 * the old tween and unfreezes the unit.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class PushManager
{
	public enum PushType
	{
		None,
		Common,
		Critical
	}

	private static readonly List<CreatureTemplate.CreatureType> UnPushableUnits = new List<CreatureTemplate.CreatureType>
	{
		CreatureTemplate.CreatureType.z_boss
	};

	private readonly Dictionary<ICommonBehaviour, Tweener> tweeners = new Dictionary<ICommonBehaviour, Tweener>();

	public const float PushTime = 0.1f;

	public PushManager()
	{
		tweeners.Clear();
		GameController.Instance.UnitRegister.UnitWasAttacked += OnUnitWasAttacked;
		GameController.Instance.UnitRegister.UnitDied += OnUnitDied;
	}

	private bool IsPushableDamageType(DamageType damageType)
	{
		return damageType == DamageType.Common || damageType == DamageType.Explosion || damageType == DamageType.ImmortalBoss;
	}

	public bool IsCanApplyPushTo(ICommonBehaviour attacked)
	{
		if (UnitsManager.IsStandingUnit(attacked))
		{
			return false;
		}
		if (UnPushableUnits.Contains(attacked.CreatureType))
		{
			return false;
		}
		return true;
	}

	private void OnUnitWasAttacked(ICommonBehaviour dealer, ICommonBehaviour attacked, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
	{
		if (!IsPushableDamageType(dmgType))
		{
			return;
		}
		if (!IsCanApplyPushTo(attacked))
		{
			return;
		}
		bool isCritical = options.TryGet(AttackOption.Critical, false, true);
		CreatureTemplate.CreatureType dealerId = options.TryGet(AttackOption.DealerUnitId, CreatureTemplate.CreatureType.None, true);
		int pushValue = 0;
		PushType pushType = ((!isCritical) ? PushType.Common : PushType.Critical);
		CreatureTemplate.CreatureType pushProducerType = CreatureTemplate.CreatureType.None;
		if (UnitsManager.IsHumanItem(dealerId))
		{
			pushProducerType = dealerId;
		}
		else if (dealer != null)
		{
			pushProducerType = dealer.CreatureType;
		}
		// Critical hits use the critical value from the producer's PushInfo; a missing template or
		// a value of 0 means no push.
		CreatureTemplate pushProducer = UnitsManager.Instance.GetCreature(pushProducerType);
		if (pushProducer != null)
		{
			pushValue = pushProducer.PushInfo.GetPush(pushType);
		}
		if (pushValue != 0)
		{
			ApplyPushTo(attacked, pushValue, dmgDirX, PushTime);
		}
	}

	private void TryMoveByPush(ICommonBehaviour target, Vector3 delta)
	{
		Vector3 occupiedXYZ = target.XYZ + delta;
		if (GameController.Instance.LeftTeam.BattleBus != null && GameController.Instance.LeftTeam.BattleBus.IsInsideBus(occupiedXYZ.x, occupiedXYZ.z))
		{
			return;
		}
		target.XYZ = occupiedXYZ;
	}

	/// <summary>
	/// The resisted push is tweened as an offset from zero to push * dmgDirX along x; for example,
	/// push 2 with dmgDirX -1 ends at -2. Each step moves the unit by the change since the last
	/// step through TryMoveByPush, which skips any step that would land inside the bus. A push
	/// smaller than 0.0001 in size does nothing.
	/// </summary>
	public void ApplyPushTo(ICommonBehaviour unit, float push, int dmgDirX, float pushTime, Ease ease = Ease.Unset)
	{
		if (unit.IsDead)
		{
			CompletePush(unit);
			return;
		}
		CreatureTemplate creature = UnitsManager.Instance.GetCreature(unit.CreatureType);
		push = creature.PushInfo.ApplyResistTo(push);
		if (!(Mathf.Abs(push) < 0.0001f))
		{
			Vector3 value = Vector3.zero;
			Tweener tween = DOTween.To(() => value, delegate(Vector3 pos)
			{
				TryMoveByPush(unit, pos - value);
				value = pos;
			}, new Vector3(push * dmgDirX, 0f, 0f), pushTime);
			tween.SetEase(ease);
			tween.OnComplete(delegate
			{
				CompletePush(unit);
			});
			// Auto kill is off, so the tween lives on until DestroyPushTweener kills it.
			tween.SetAutoKill(false);
			tween.SetUpdate(UpdateType.Fixed);
			// SetPushTweener first ends any earlier push and unfreezes the unit, so the freeze
			// must come after it.
			SetPushTweener(unit, tween);
			GameController.Instance.FreezeManager.PushFreeze(unit);
		}
	}

	private void CompletePush(ICommonBehaviour unit)
	{
		GameController.Instance.FreezeManager.PushUnfreeze(unit);
		DestroyPushTweener(unit);
	}

	/// <summary>
	/// Ending the old push first keeps one tween per unit, so Add never meets a duplicate key.
	/// </summary>
	public virtual void SetPushTweener(ICommonBehaviour unit, Tweener tweener)
	{
		CompletePush(unit);
		tweeners.Add(unit, tweener);
	}

	public virtual void DestroyPushTweener(ICommonBehaviour unit)
	{
		if (tweeners.TryGetValue(unit, out var tweener))
		{
			tweener.Kill();
			tweeners.Remove(unit);
		}
	}

	private void OnUnitDied(ICommonBehaviour unit)
	{
		CompletePush(unit);
	}
}
