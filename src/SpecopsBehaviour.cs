using UnityEngine;

// AbilityHuman - Специалист: при смерти достаёт пистолет с тремя патронами и стреляет, пока падает.

public class SpecopsBehaviour : HumanRangeBehaviour
{
	protected override void Die()
	{
		// The weapon is swapped before base.Die so the dying animation and shots use the pistol
		// with three rounds.
		Creature.Weapon.Name = Weapon.WeaponType.Pistol.ToString();
		Creature.Weapon.Cage = new AmmoCage(3);

		base.Die();
	}

	protected override void OnDieAnimEvent()
	{
		base.OnDieAnimEvent();

		// Fires during the fall even after the three rounds run out.
		Fire(spawnBullet: true);
	}

	protected override Vector3 GetDieAnimationScaleX()
	{
		// Mirrors the death animation to face the direction the unit was moving.
		return new Vector3(Targeter.MoveDirectionX, 1, 1);
	}
}
