/*
 * On death the unit disintegrates and hides, and a coroutine on GameController spawns three rotten
 * zombies near the corpse 0.2 s apart. Because the coroutine runs on GameController, it can
 * continue after this unit's death. A damage explosion precedes each spawn, and children spawned
 * earlier are passed as targets for that explosion to ignore.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class PutridBehaviour : ZombieBehaviour
{
	private const int ChildsSpawnOnDie = 3;
	/// <summary>
	/// Children land within ±35 on X and ±25 on Z of the corpse before clamping to the road.
	/// </summary>
	private readonly static Vector3 SpawnAreaHalfSize = new Vector3(35, 0, 25);

	protected override void Die()
	{
		MarkDisintegrated();
		BattleUnit.ColorController.InstantHide();
		base.Die();
		GameController.Instance.StartCoroutine(SpawnChildsOnDie());
		GameController.Instance.Explosions.SpawnBloodExplosion(XYZ);
	}

	private IEnumerator SpawnChildsOnDie()
	{
		var childs = new List<CommonBehaviour>();
		for (int i = 0; i < ChildsSpawnOnDie; i++)
		{
			if (i < ChildsSpawnOnDie)
			{
				DamageExplosion effect = Instantiate(GameController.Instance.Explosions.DamageExplosion);
				effect.transform.position = XYZ;
				var bonusEffectInfo = new DamageExplosion.ExplosionInfo(i + 1, this, Creature.Template.MeleeDamage.Value);
				// Children from earlier iterations are excluded from this explosion's damage.
				bonusEffectInfo.IgnoreTargets = childs;
				effect.InitUnitExplosion(bonusEffectInfo);
			}
			// The child is recorded after its explosion is set up, so each explosion ignores only
			// earlier children.
			childs.Add(SpawnOne());
			yield return new WaitForSeconds(0.2f);
		}
	}

	private CommonUnitBehaviour SpawnOne()
	{
		float x = UnityEngine.Random.Range(XYZ.x - SpawnAreaHalfSize.x, XYZ.x + SpawnAreaHalfSize.x);
		float z = UnityEngine.Random.Range(XYZ.z - SpawnAreaHalfSize.z, XYZ.z + SpawnAreaHalfSize.z);
		// The random point is clamped onto the road, so a roll off the road still yields a valid
		// spawn spot.
		Vector3 clampedPos = ZombieSpawner.ClampToRoadXZ(x, z);
		GameController.Instance.Explosions.SpawnSmallDeathExploson(clampedPos);
		return GameController.Instance.ZombieSpawner.SpawnUnit(
			CreatureTemplate.CreatureType.z_rotten,
			clampedPos.x,
			clampedPos.z,
			Spawner.TeamToDir(Team),
			Colors.DefaultUnitColor,
			CommonUnitBehaviour.ResurrectType.Special,
			0);
	}
}
