using DG.Tweening;
using UnityEngine;

/// <summary>
/// Black smoke particles whose opacity can be faded in and out; Kill lets the last particles
/// finish before the object goes.
/// </summary>
public class FxBlackSmoke : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem particles;
    private Tween alphaTween;

    /// <summary>
    /// The particles' start color as it is now; its alpha is what the fades change.
    /// </summary>
    public Color StartColor
    {
        get { return particles.main.startColor.color; }
    }

    public void TweenParticlesAlpha(float from, float to, float duration)
    {
        TweenUtils.KillAndNull(ref alphaTween);
        SetAlpha(from);
        alphaTween = DOTween.To(() => StartColor.a, SetAlpha, to, duration).OnKill(() => alphaTween = null);
    }

    public void Kill()
    {
        particles.Stop();
        Destroy(gameObject, particles.main.startLifetime.constant);
    }

    private void SetAlpha(float alpha)
    {
        if (particles == null)
            return;

        var main = particles.main;
        Color color = main.startColor.color;
        color.a = alpha;
        main.startColor = color;
    }

    private void OnDestroy()
    {
        TweenUtils.KillAndNull(ref alphaTween);
    }
}
