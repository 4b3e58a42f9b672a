using DG.Tweening;
using UnityEngine;

/// <summary>
/// An item of a reward shown where it dropped: it lies for the delay and then fades out, as the
/// reward itself is already counted.
/// </summary>
public class FxLootItem : MonoBehaviour
{
    [SerializeField] private SpriteRenderer sprite;
    [SerializeField] private float fadeDuration = 0.5f;

    public void Init(ItemStorage.AbstractItem item, int count, float delay)
    {
        name = "loot_item_" + item.Id + "_" + count;
        DOTween.ToAlpha(() => sprite.color, c => sprite.color = c, 0f, fadeDuration)
            .SetDelay(delay)
            .OnComplete(() => Destroy(gameObject));
    }
}
