using UnityEngine;

/// <summary>
/// A colour laid over the main camera's picture.
/// </summary>
public class ScreenColorOverlay : MonoBehaviour
{
}
