/*
 * Holds the battle's explosion prefabs. The box-collider and damage ones are only handed out
 * through properties. The three dust effects are spawned here, under the battle's effects parent,
 * at a given world position.
 */
using UnityEngine;

/// <summary>
/// The battle's explosion prefabs, and the spawning of the ones that only show.
/// </summary>
public class Explosions : MonoBehaviour
{
    [SerializeField] private BoxColliderExplosion boxColliderExplosion;
    [SerializeField] private DamageExplosion damageExplosion;
    [SerializeField] private FxDustExplosion alienDeathExplosion;
    [SerializeField] private FxDustExplosion bloodExplosion;
    [SerializeField] private FxDustExplosion smallDeathExplosion;

    public BoxColliderExplosion BoxColliderExplosion
    {
        get { return boxColliderExplosion; }
    }

    public DamageExplosion DamageExplosion
    {
        get { return damageExplosion; }
    }

    public void SpawnAlienDeathExplosion(Vector3 position)
    {
        Spawn(alienDeathExplosion, position);
    }

    public void SpawnBloodExplosion(Vector3 position)
    {
        Spawn(bloodExplosion, position);
    }

    public void SpawnSmallDeathExploson(Vector3 position)
    {
        Spawn(smallDeathExplosion, position);
    }

    private void Spawn(FxDustExplosion prefab, Vector3 position)
    {
        // Instantiating with worldPositionStays false and then setting position puts the effect at
        // the given world point under the parent.
        FxDustExplosion explosion = Instantiate(prefab, GameController.Instance.EffectsParent, false);
        explosion.transform.position = position;
    }
}
