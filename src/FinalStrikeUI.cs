using UnityEngine;

/// <summary>
/// The HUD of the final strike.
/// </summary>
public class FinalStrikeUI : MonoBehaviour
{
}
