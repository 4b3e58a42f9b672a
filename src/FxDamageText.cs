using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A damage number (or any short label) that rises and fades out, then goes.
/// </summary>
public class FxDamageText : MonoBehaviour
{
    private const float RiseY = 30f;
    private const float RiseTime = 0.8f;
    private const float FadeDelay = 0.4f;
    private const float CriticalScale = 1.5f;

    [SerializeField]
    private Text text;
    [SerializeField]
    private Color criticalColor = Color.red;

    /// <summary>
    /// Moves the object up and fades the color given by getter/setter to transparent.
    /// </summary>
    public static Tween GetHideTween(Transform target, DOGetter<Color> getter, DOSetter<Color> setter)
    {
        return DOTween.Sequence()
            .Insert(0f, target.DOMoveY(target.position.y + RiseY, RiseTime))
            .Insert(FadeDelay, DOTween.ToAlpha(getter, setter, 0f, RiseTime - FadeDelay));
    }

    public void Init(string message, bool isCritical)
    {
        text.text = message;
        if (isCritical)
        {
            text.color = criticalColor;
            transform.localScale *= CriticalScale;
        }

        GetHideTween(transform, () => text.color, c => text.color = c).OnComplete(() =>
        {
            if (this != null)
                Destroy(gameObject);
        });
    }
}
