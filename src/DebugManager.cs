using UnityEngine;

/// <summary>
/// The battle's debug tools holder.
/// </summary>
public class DebugManager : MonoBehaviour
{
}
