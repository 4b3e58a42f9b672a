/*
 * Renders rain and, when the weather names a puddle mask, mirrors each living unit with a pooled
 * reflection. Init must run first: it creates the rain effect and, only if the mask sprite is
 * found, allocates the pool and subscribes to per-frame updates and unit removal. Each update
 * places a reflection at every living unit, reusing a disabled one before instantiating a new one.
 * Removed units return theirs to the disabled list, and Dispose detaches both handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RainEffect : IDisposable
{
    public const float TimeToStopBurning = 0.5f;

    private FxRain fxRain;
    private Dictionary<ICommonBehaviour, FxReflections> reflectionsDict;
    private List<FxReflections> disabledReflections;

    /// <summary>
    /// Reads the effect owned by the current background manager, so it is false when no
    /// GameController exists.
    /// </summary>
    public static bool Active
    {
        get { return GameController.Instance != null && GameController.Instance.BackgroundManager.RainEffect.EffectActive; }
    }
    
    public bool EffectActive
    {
        get
        {
            return fxRain != null;
        }
    }
    
    public void Init(bool isRain, Transform rainEffectTransform, int maxHeight, string weather)
    {
        // Previous rain and reflection objects under the transform are destroyed on every call,
        // even when no rain follows.
        rainEffectTransform.DestroyChilds();

        if (!isRain || GameController.Instance == null) return;

        fxRain = UnityEngine.Object.Instantiate(GameController.Instance.BattleEffects.FxRain, rainEffectTransform, false);
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayRain());
        
        var spriteHolder = GameController.Instance
            .AssetBundleLoaderSetBattleResources
            .LoadBundle(GameController.Settings.Mission.SetId.ToString())
            .Parallax;
        Sprite puddleMask = null;
        var words = weather.Split(new []{' '}, StringSplitOptions.RemoveEmptyEntries);
        // The second space-separated word of weather names the mask sprite. With one word or an
        // unknown name, the mask stays null and no reflections are tracked.
        if (words.Length > 1 && spriteHolder.TryGetSprite(words[1], out puddleMask))
        {
            reflectionsDict = new Dictionary<ICommonBehaviour, FxReflections>();
            disabledReflections = new List<FxReflections>();
            Game.Instance.Updated += OnGameUpdated;
            GameController.Instance.UnitRegister.UnitRemoved += OnUnitRemoved;
        }
        
        fxRain.PuddleMask = puddleMask;
    }

    private void OnGameUpdated()
    {
        foreach (var unit in GameController.Instance.UnitRegister.Units)
        {
            var commonUnit = unit as CommonUnitBehaviour;
            if (commonUnit == null || commonUnit.IsDead || commonUnit.BattleUnit == null)
                continue;
            
            FxReflections fxReflections = null;
            // A unit seen for the first time gets a reflection; later frames only move and scale
            // it to follow the unit.
            if (!reflectionsDict.TryGetValue(unit, out fxReflections))
            {
                if (disabledReflections.Count > 0)
                {
                    fxReflections = disabledReflections[0];
                    disabledReflections.RemoveAt(0);
                    fxReflections.gameObject.SetActive(true);
                }
                else
                {
                    fxReflections = UnityEngine.Object.Instantiate(GameController.Instance.BattleEffects.FxReflectionsPrefab);
                    fxReflections.transform.SetParent(fxRain.ParentForReflections, false);
                }
                reflectionsDict[unit] = fxReflections;

                // The reflection animator is offset like the unit's sprite so both line up.
                fxReflections.ReflectionsAnimator.transform.localPosition = commonUnit.BattleUnit.AnimatorSprite.transform.localPosition;
            }
            
            fxReflections.gameObject.transform.position = unit.XYZ;
            fxReflections.gameObject.transform.localScale = unit.Scale;
        }
    }

    private void OnUnitRemoved(ICommonBehaviour died)
    {
        FxReflections fxReflections = null;
        if (reflectionsDict.TryGetValue(died, out fxReflections))
        {
            // Reflections are deactivated and kept for reuse rather than destroyed.
            fxReflections.gameObject.SetActive(false);
            disabledReflections.Add(fxReflections);
            reflectionsDict.Remove(died);
        }
    }

    public void Dispose()
    {
        // Removing a handler that was never added has no effect, so this is harmless when no mask
        // was found.
        if (Game.Instance != null)
        {
            Game.Instance.Updated -= OnGameUpdated;
        }
        
        if (GameController.Instance != null)
        {
            GameController.Instance.UnitRegister.UnitRemoved -= OnUnitRemoved;
        }
    }
}
