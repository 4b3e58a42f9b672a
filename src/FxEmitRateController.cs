using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

/// <summary>
/// Drives a particle system's emission rate: at its full rate, or ramping down from full to none.
/// </summary>
public class FxEmitRateController
{
    private const float RampTime = 0.8f;

    private float? maxRate;
    private Tween rateTween;

    public void EmitMax(ParticleSystem particles)
    {
        StopMinToMaxEmit(particles);
        var emission = particles.emission;
        emission.rateOverTimeMultiplier = GetMaxRate(particles);
        particles.Play();
    }

    public void EmitFromMaxToMin(ParticleSystem particles)
    {
        StopMinToMaxEmit(particles);
        var emission = particles.emission;
        emission.rateOverTimeMultiplier = GetMaxRate(particles);
        rateTween = DOTween.To(() => particles.emission.rateOverTimeMultiplier, SetRate(particles), 0f, RampTime)
            .OnComplete(() =>
            {
                if (particles != null)
                    particles.Stop();
            })
            .OnKill(() => rateTween = null);
    }

    /// <summary>
    /// Stops a ramp under way, leaving the rate where it is.
    /// </summary>
    public void StopMinToMaxEmit(ParticleSystem particles)
    {
        TweenUtils.KillAndNull(ref rateTween);
    }

    private float GetMaxRate(ParticleSystem particles)
    {
        if (maxRate == null)
            maxRate = particles.emission.rateOverTimeMultiplier;
        return maxRate.Value;
    }

    private static DOSetter<float> SetRate(ParticleSystem particles)
    {
        return v =>
        {
            if (particles == null)
                return;
            var emission = particles.emission;
            emission.rateOverTimeMultiplier = v;
        };
    }
}
