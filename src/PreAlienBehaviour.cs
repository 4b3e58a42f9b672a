/*
 * On death the unit is marked disintegrated, hidden instantly and replaced by an alien explosion.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class PreAlienBehaviour : ZombieBehaviour
{
	protected override void Die()
	{
		MarkDisintegrated();
		BattleUnit.ColorController.InstantHide();
		GameController.Instance.Explosions.SpawnAlienDeathExplosion(XYZ);

		base.Die();
	}
}
