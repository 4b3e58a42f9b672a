/*
 * Ranged human whose special shout is tried before the usual wait after a target change. The
 * special fires only when a roll passes and at least one other living human ally has no bonus. The
 * clip's animation event then makes every other living human ally Elite and refreshes their bonus
 * visuals.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

// SpecialHuaman - Сержант. Поднимает боевой дух при помощи крика – все союзники на поле становятся Элитой

public class SoldierCapBehaviour : HumanRangeBehaviour
{
	private int clipSpecial;

	protected override int ClipSpecial { get
	{
		// The clip value is cached on first read; 0 means not yet cached, so a base value of 0 is
		// fetched again on every read.
		return clipSpecial != 0 ? clipSpecial : clipSpecial = base.ClipSpecial;
	} }

	protected override IEnumerator CoWaitAfterTargetChangedPart1(ICommonBehaviour newTarget, int clipIdle)
	{
		if (CheckIfSpecialIsAvailable()) return CoSpecial();
		return base.CoWaitAfterTargetChangedPart1(newTarget, clipIdle);
	}

	private bool CheckIfSpecialIsAvailable()
	{
		// A unit that has a special-action chance but no special clip is treated as a setup error
		// and throws.
		if (Creature.Template.SpecialActionProbability > 0
			&& ClipSpecial == 0)
			throw new Exception("Special clip is missing for unit " + CreatureType);
		bool isSpecialAtStart = ClipSpecial != 0
			&& UnityEngine.Random.Range(0, 100) < Creature.Template.SpecialActionProbability;
		if (!isSpecialAtStart) return false;

		var units = GameController.Instance.UnitRegister.GetUnits(Team);
		// The special is used only if some ally is a living CommonHumanBehaviour other than this
		// unit with bonus None.
		return units.Any(u => IsHumanCanBeBuffed(u));
	}

	private bool IsHumanCanBeBuffed(ICommonBehaviour behaviour)
	{
		var humanBeh = behaviour as CommonHumanBehaviour;
		if (humanBeh == null || humanBeh.IsDead
			|| humanBeh == this) return false;

		return humanBeh.Randomizer.CurrentBonus == UnitRandomizer.Bonus.None;
	}

	private IEnumerator CoSpecial()
	{
		SpawnBalloon(UnitReplics.ReplicType.SoldierCapSpecial, true);

		return CoPlayClipOnce(ClipSpecial, SpecialEvent);
	}

	private void SpecialEvent()
	{
		var units = GameController.Instance.UnitRegister.GetUnits(Team);
		foreach (var u in units)
		{
			var humanBeh = u as CommonHumanBehaviour;
			// Unlike the check above, this skips the bonus test, so allies that already have
			// another bonus are also set to Elite.
			if (humanBeh != null && !humanBeh.IsDead && humanBeh != this)
			{
				humanBeh.Randomizer.ChangeCurrentBonus(UnitRandomizer.Bonus.Elite);
				humanBeh.Randomizer.UpdateVisualBonusEffect();
			}
		}
	}
}
