using DG.Tweening;
using UnityEngine;

/// <summary>
/// A smoke puff of the Shielder's sneeze: it drifts out to a random point of the shield radius and fades.
/// </summary>
public class FxShielderSmoke : MonoBehaviour
{
    [SerializeField] private SpriteRenderer sprite;
    [SerializeField] private float duration = 1f;

    public void Init(int radius)
    {
        Vector3 end = transform.localPosition + new Vector3(Random.Range(-radius, radius), 0, Random.Range(-radius, radius));
        DOTween.To(() => transform.localPosition, p => transform.localPosition = p, end, duration);
        DOTween.ToAlpha(() => sprite.color, c => sprite.color = c, 0f, duration)
            .OnComplete(() => Destroy(gameObject));
    }
}
