/*
 * Initialises like a normal zombie but then sets Agility and Aggression to zero.
 */
using UnityEngine;

public class TutorialZombieBehaviour : ZombieBehaviour
{
	protected override void InitCommonZombie(
		UnitTeam team,
		CreatureTemplate.CreatureType creatureType,
		BattleUnit battleUnit,
		int spawnLookDirectionX,
		ResurrectType resType,
		bool waitingForHumansHire = false,
		bool fromFinalWave = false)
	{
		// Only the first five arguments are passed on; the base uses its own defaults for the two
		// flags.
		base.InitCommonZombie(team, creatureType, battleUnit, spawnLookDirectionX, resType);
		Creature.Agility = 0;
		Creature.Aggression = 0;
	}
}
