using DG.Tweening;
using UnityEngine;

/// <summary>
/// The Psy's blast wave: it grows to its full size and is then destroyed.
/// </summary>
public class FxPsyDisplacementExplosion : MonoBehaviour
{
    [SerializeField] private float duration = 0.5f;
    [SerializeField] private float maxScale = 3f;

    private void Start()
    {
        transform.localScale = Vector3.zero;
        DOTween.To(() => transform.localScale, s => transform.localScale = s, Vector3.one * maxScale, duration)
            .OnComplete(() => Destroy(gameObject));
    }
}
