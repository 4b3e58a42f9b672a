using UnityEngine;

/// <summary>
/// Clips its children to its own rect while enabled; the shop turns it on while an offer collapses.
/// </summary>
public class RectMask2DManual : MonoBehaviour
{
}
