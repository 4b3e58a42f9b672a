using UnityEngine;

/// <summary>
/// The HUD button that tells of a unit newly unlocked.
/// </summary>
public class NewUnitBattleButton : MonoBehaviour
{
}
