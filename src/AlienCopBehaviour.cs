/*
 * Zombie variant whose rest phase can turn into a self-heal. When it is hurt and a 0–99 roll falls
 * under the template's special-action probability, it plays the special clip once. That clip's
 * animation events then turn the glow on, heal with a sound, and turn the glow off; otherwise it
 * rests as usual.
 */
using System.Collections;
using UnityEngine;

// BossZombie - во время отдыха, если ранен, с некоторой вероятностью восстанавливает здоровье
public class AlienCopBehaviour : ZombieBehaviour
{
	private int clipSpecial;
	private int eventsCounter = 0;

	protected override void CustomZombieInit()
	{
		base.CustomZombieInit();

		clipSpecial = ClipSpecial;
	}

	protected override IEnumerator CoRest()
	{
		bool hpRegenerationActivation = !Creature.HealthPoints.IsMax
			&& UnityEngine.Random.Range(0, 100) < Creature.Template.SpecialActionProbability;

		if (hpRegenerationActivation)
		{
			// The counter is reset before the clip so its three events count 1, 2, 3 from this
			// play; a count left at 3 from an earlier heal would skip every case.
			eventsCounter = 0;
			return CoPlayClipOnce(clipSpecial, AnimationEvent);
		}
		else
		{
			return base.CoRest();
		}
	}

	private void AnimationEvent()
	{
		eventsCounter++;
		switch (eventsCounter)
		{
			case 1: ToggleSpecialGlow(true); break;
			case 2:
				SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayAlienCopHeal(BattleUnit.AudioSource));
				Creature.HealthPoints.Restore(BattleParams.Instance.AlienCopRestoreHP); break;
			case 3: ToggleSpecialGlow(false); break;
		}
	}

	protected override void Die()
	{
		// The glow is turned off on death too, since dying mid-heal would skip the third event
		// that turns it off.
		ToggleSpecialGlow(false);

		base.Die();
	}
}
