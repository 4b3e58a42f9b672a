using DG.Tweening;
using UnityEngine;

/// <summary>
/// The mark of a boost over a unit; when hiding, it fades after the delay and is destroyed.
/// </summary>
public class FxBuff : MonoBehaviour
{
    [SerializeField] private SpriteRenderer icon;
    [SerializeField] private float fadeDuration = 0.5f;

    public void Init(BuffManager.Type type, bool hide, float delay)
    {
        name = "fx_buff_" + type;
        if (hide)
        {
            DOTween.ToAlpha(() => icon.color, c => icon.color = c, 0f, fadeDuration)
                .SetDelay(delay)
                .OnComplete(() => Destroy(gameObject));
        }
    }
}
