/*
 * On each resurrection, current HP is cut to a fraction of max. The fraction falls with the
 * resurrect count at a per-type rate and stops at a per-type floor. A creature type with no table
 * entry throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UndeadBehaviour : ZombieBehaviour
{
	private class ResurrectData
	{
		public float DeathDebuff { get; private set; }
		public float HpPercentMin { get; private set; }

		public ResurrectData(float deathDebuff, float minHpPercent)
		{
			DeathDebuff = deathDebuff;
			HpPercentMin = minHpPercent;
		}
	}
	
	/// <summary>
	/// For each type: the fraction of HP lost per resurrection and the minimum HP fraction.
	/// </summary>
	private static readonly Dictionary<CreatureTemplate.CreatureType, ResurrectData> UnitsDebuff = new Dictionary<CreatureTemplate.CreatureType, ResurrectData>()
	{
		{ CreatureTemplate.CreatureType.z_undead, new ResurrectData(0.2f, 0.01f) },
		{ CreatureTemplate.CreatureType.z_soldier, new ResurrectData(0.5f, 0.01f) }
	};

	protected override void ResurrectActions()
	{
		base.ResurrectActions();
		if (!UnitsDebuff.ContainsKey(CreatureType))
		{
			throw new Exception("Undead debuff options missing: " + CreatureType);
		}
		var options = UnitsDebuff[CreatureType];
		// For z_soldier on its second resurrection, 1 - 2 × 0.5 = 0, which is clamped to 0.01;
		// with max 300 this rounds to 3 HP.
		float debuff = 1 - ResurrectCounter * options.DeathDebuff;
		if (debuff < options.HpPercentMin)
		{
			debuff = options.HpPercentMin;
		}
		int newHpValue = Mathf.RoundToInt(Creature.HealthPoints.Max * debuff);
		// Keeps at least 1 HP, e.g. max 40 × 0.01 = 0.4 rounds to 0.
		if (newHpValue < 1)
		{
			newHpValue = 1;
		}
		HealthBar.NoAnimationFlags.Add(FxHealthBar.NoAnimationReasons.Undead);
		// Subtracting the difference between current and target HP leaves current HP at
		// newHpValue, with the health bar animation suppressed only around this call.
		Creature.HealthPoints.Subtract(Creature.HealthPoints.Current - newHpValue);
		HealthBar.NoAnimationFlags.Remove(FxHealthBar.NoAnimationReasons.Undead);
	}
}
