using UnityEngine;

/// <summary>
/// The rain backdrop; unit reflections sit under it, shown through the puddle mask.
/// </summary>
public class FxRain : MonoBehaviour
{
    [SerializeField] private Transform parentForReflections;
    [SerializeField] private SpriteRenderer puddles;

    public Transform ParentForReflections
    {
        get { return parentForReflections; }
    }

    /// <summary>
    /// Null hides the puddles.
    /// </summary>
    public Sprite PuddleMask
    {
        get { return puddles.sprite; }
        set
        {
            puddles.sprite = value;
            puddles.gameObject.SetActive(value != null);
        }
    }
}
