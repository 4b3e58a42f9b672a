using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The health bar over a unit or a base: the share of health (and shield, or parts) left. It
/// stays hidden at full health unless ShowHealthWhenFull, and while something hides it.
/// </summary>
public class FxHealthBar : MonoBehaviour
{
    public enum NoAnimationReasons
    {
        Undead
    }

    private const float FillAnimationTime = 0.3f;

    private readonly List<HealthPoints> health = new List<HealthPoints>();
    private readonly List<HealthPoints> parts = new List<HealthPoints>();
    private HealthPoints.ValueType healthValue = HealthPoints.ValueType.HP;
    private HealthPoints.ValueType partsValue = HealthPoints.ValueType.HP;
    private bool hiddenByDeath;
    private Tween fillTween;

    public bool HiddenByPreparing { get; set; }

    public bool HiddenBySpecial { get; set; }

    public bool ShowHealthWhenFull { get; set; }

    public bool ShowShield { get; private set; }

    /// <summary>
    /// While any reason is held, changes show at once instead of sliding.
    /// </summary>
    public HashSet<NoAnimationReasons> NoAnimationFlags { get; } = new HashSet<NoAnimationReasons>();

    public float Fill { get; private set; }

    public float DisplayedFill { get; private set; }

    public float ShieldFill { get; private set; }

    public bool IsVisible
    {
        get { return !hiddenByDeath && !HiddenByPreparing && !HiddenBySpecial && (ShowHealthWhenFull || Fill < 1f || ShieldFill < 1f && ShowShield); }
    }

    public void Init(HealthPoints healthPoints, bool showHealthWhenFull, bool showShield)
    {
        ShowHealthWhenFull = showHealthWhenFull;
        ShowShield = showShield && healthPoints.ShieldMax > 0;
        Init(new List<HealthPoints> { healthPoints }, new List<HealthPoints>(), HealthPoints.ValueType.HP, HealthPoints.ValueType.HP);
    }

    /// <summary>
    /// A bar over several health values, with the parts (e.g. a bus's windows) shown beside it.
    /// </summary>
    public void Init(List<HealthPoints> healthList, List<HealthPoints> partsList, HealthPoints.ValueType healthValueType, HealthPoints.ValueType partsValueType)
    {
        foreach (var hp in health.Concat(parts))
        {
            hp.Changed -= Refresh;
        }
        health.Clear();
        health.AddRange(healthList);
        parts.Clear();
        parts.AddRange(partsList);
        healthValue = healthValueType;
        partsValue = partsValueType;
        foreach (var hp in health.Concat(parts))
        {
            hp.Changed += Refresh;
        }
        Refresh();
        DisplayedFill = Fill;
    }

    /// <summary>
    /// Shows the bar again after its health ran out, e.g. for a base that is refilled.
    /// </summary>
    public void RestoreVisibility()
    {
        hiddenByDeath = false;
        Refresh();
    }

    private void Refresh()
    {
        int current = health.Sum(h => h.Get(healthValue)) + parts.Sum(p => p.Get(partsValue));
        int max = health.Sum(h => h.GetMax(healthValue)) + parts.Sum(p => p.GetMax(partsValue));
        Fill = max > 0 ? (float)current / max : 0f;
        int shieldMax = health.Sum(h => h.ShieldMax);
        ShieldFill = shieldMax > 0 ? (float)health.Sum(h => h.ShieldCurrent) / shieldMax : 1f;
        if (health.Count > 0 && health.All(h => h.Current <= 0))
        {
            hiddenByDeath = true;
        }

        if (fillTween != null)
        {
            fillTween.Kill();
            fillTween = null;
        }
        if (NoAnimationFlags.Count > 0 || !gameObject.activeInHierarchy)
        {
            DisplayedFill = Fill;
        }
        else
        {
            fillTween = DOTween.To(() => DisplayedFill, v => DisplayedFill = v, Fill, FillAnimationTime);
        }
    }

    private void OnDestroy()
    {
        if (fillTween != null)
        {
            fillTween.Kill();
        }
        foreach (var hp in health.Concat(parts))
        {
            hp.Changed -= Refresh;
        }
    }
}
