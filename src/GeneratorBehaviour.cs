using UnityEngine;

/// <summary>
/// The generator item (GameController.GeneratorPrefab); no battle code places it.
/// </summary>
public class GeneratorBehaviour : MonoBehaviour
{
}
