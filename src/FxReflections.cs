using UnityEngine;

/// <summary>
/// A unit's reflection in the puddles.
/// </summary>
public class FxReflections : MonoBehaviour
{
    [SerializeField] private Animator reflectionsAnimator;

    public Animator ReflectionsAnimator
    {
        get { return reflectionsAnimator; }
    }
}
