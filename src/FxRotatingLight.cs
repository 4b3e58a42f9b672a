/*
 * Tints a sprite and spins it every frame; Hide fades it out and then destroys it, and it keeps
 * spinning during the fade.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A tinted light that spins until it is hidden.
/// </summary>
public class FxRotatingLight : MonoBehaviour
{
    [SerializeField] private SpriteRenderer sprite;
    [SerializeField] private float degreesPerSecond = 180f;
    [SerializeField] private float hideDuration = 0.3f;

    public void Init(Color color)
    {
        sprite.color = color;
    }

    private void Update()
    {
        // The step is scaled by frame time, so 180 degrees per second at 60 frames a second turns
        // it 3 degrees a frame.
        transform.localRotation *= Quaternion.Euler(0, 0, degreesPerSecond * Time.deltaTime);
    }

    public void Hide()
    {
        DOTween.ToAlpha(() => sprite.color, c => sprite.color = c, 0f, hideDuration)
            .OnComplete(() => Destroy(gameObject));
    }
}
