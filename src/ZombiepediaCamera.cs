using UnityEngine;

/// <summary>
/// The camera that shows a unit close up for the zombiepedia.
/// </summary>
public class ZombiepediaCamera : MonoBehaviour
{
}
