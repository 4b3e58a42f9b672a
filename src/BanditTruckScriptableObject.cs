using UnityEngine;

/// <summary>
/// The bandit truck's asset bundle content.
/// </summary>
public class BanditTruckScriptableObject : ScriptableObject
{
    [SerializeField] private BanditTruckController controller;

    public BanditTruckController Controller { get { return controller; } }
}
