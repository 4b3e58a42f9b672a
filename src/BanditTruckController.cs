using UnityEngine;

/// <summary>
/// The bandits' truck: their base and the spawner that lets the bandits out.
/// </summary>
public class BanditTruckController : MonoBehaviour
{
    [SerializeField] private BanditSpawner spawner;
    [SerializeField] private BanditTruckBehaviour behaviour;

    public BanditSpawner Spawner { get { return spawner; } }

    public BanditTruckBehaviour Behaviour { get { return behaviour; } }
}
