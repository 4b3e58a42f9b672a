using DG.Tweening;
using UnityEngine;

/// <summary>
/// A mark on the road that lies for its life time and then fades. A time-ordered decal takes the next
/// depth slot of the battle's effect stack, so a later decal lies over an earlier one.
/// </summary>
public class FxDecal : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private bool timeOrdered;

    public SpriteRenderer SpriteRenderer
    {
        get { return spriteRenderer; }
    }

    public Vector3 Scale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    public void Init(Sprite sprite, float lifeTime, float fadeTime)
    {
        Init(sprite, lifeTime, fadeTime, 0f);
    }

    /// <summary>
    /// depth moves the decal back along z, behind what stands on the same spot.
    /// </summary>
    public void Init(Sprite sprite, float lifeTime, float fadeTime, float depth)
    {
        spriteRenderer.sprite = sprite;
        name = "decal_" + sprite.name;
        if (timeOrdered)
        {
            GameController.Instance.StackedEffects.Push(transform);
        }
        else
        {
            transform.position += new Vector3(0, 0, depth);
        }

        DOTween.ToAlpha(() => spriteRenderer.color, c => spriteRenderer.color = c, 0f, fadeTime)
            .SetDelay(lifeTime)
            .OnComplete(() => Destroy(gameObject));
    }
}
