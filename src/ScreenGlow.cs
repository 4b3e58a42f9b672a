using UnityEngine;

/// <summary>
/// The glow over the battle screen.
/// </summary>
public class ScreenGlow : MonoBehaviour
{
}
