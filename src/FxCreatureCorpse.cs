/*
 * Lays out a dead unit's body: Init starts a fixed-step countdown that raises CorpseLifeTimeEnded
 * when it ends, and Hide cancels that countdown and fades the sprite out before destroying the
 * object.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A dead unit's body: it lies for its life time, tells so, and fades when hidden.
/// </summary>
public class FxCreatureCorpse : MonoBehaviour
{
    [SerializeField] private SpriteRenderer sprite;
    [SerializeField] private float fastHideDuration = 0.2f;
    [SerializeField] private float slowHideDuration = 1f;

    /// <summary>
    /// Starts with an empty handler, so it can be raised with no subscribers and no null check.
    /// </summary>
    public event Action<FxCreatureCorpse> CorpseLifeTimeEnded = _ => { };

    public Vector3 Scale
    {
        get { return sprite.transform.localScale; }
        set { sprite.transform.localScale = value; }
    }

    public Color SpriteBlendColor
    {
        get { return sprite.color; }
        set { sprite.color = value; }
    }

    public void Init(CreatureTemplate.CreatureType type, float lifeTime)
    {
        name = "corpse_" + type;
        StartCoroutine(CoLifeTime(lifeTime));
    }

    private IEnumerator CoLifeTime(float lifeTime)
    {
        float endTime = Time.fixedTime + lifeTime;
        // The loop waits at least one fixed step, so a life time of 0 ends on the next step.
        do
        {
            yield return WaitFor.FixedUpdate;
        }
        while (Time.fixedTime < endTime);

        CorpseLifeTimeEnded(this);
    }

    public void Hide(bool fast)
    {
        // Stops the countdown, so a corpse that is being hidden no longer raises
        // CorpseLifeTimeEnded.
        StopAllCoroutines();
        DOTween.ToAlpha(() => sprite.color, c => sprite.color = c, 0f, fast ? fastHideDuration : slowHideDuration)
            .OnComplete(() => Destroy(gameObject));
    }
}
