/*
 * Spawns a small death explosion at the unit, then runs base death.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class PrisonerBehaviour : ZombieBehaviour
{
    protected override void Die()
    {
        GameController.Instance.Explosions.SpawnSmallDeathExploson(XYZ);

        base.Die();
    }
}
