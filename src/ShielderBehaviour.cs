/*
 * A zombie whose rest may become a special clip. At the clip's animation event, the zombie
 * restores full shields to zombies on its own team within ShieldRadius and spawns dust and smoke.
 * CustomZombieInit turns on the unit's shield effects and caches the special clip. In
 * non-production builds with debug effects on, eight red crosses mark the radius and fade out.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class ShielderBehaviour : ZombieBehaviour
{
    private int clipSpecial;
    
    protected override void CustomZombieInit()
    {
        base.CustomZombieInit();
        BattleUnit.SetShieldEffects(true);
        clipSpecial = ClipSpecial;
    }

    protected override IEnumerator CoRest()
    {
        if (UnityEngine.Random.Range(0, 100) < Creature.Template.SpecialActionProbability)
        {
            yield return CoSpecial();
        }
        else
        {
            yield return base.CoRest();
        }
    }

    private IEnumerator CoSpecial()
    {
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayShielderSneeze(BattleUnit.AudioSource));
        // The sneeze sound starts with the clip; the shields are given from the clip's callback.
        yield return CoPlayClipOnce(clipSpecial, GiveShields);
    }

    private void GiveShields()
    {
        SpawnShieldEffects();

        foreach (var unit in GameController.Instance.UnitRegister.GetUnits(Team))
        {
            // The shielder does not shield itself.
            if (ReferenceEquals(unit, this)) { continue; }
            ZombieBehaviour zombieUnit = unit as ZombieBehaviour;
            // Units on the team that are not ZombieBehaviour are skipped.
            if (ReferenceEquals(zombieUnit, null)) { continue; }
            
            // The distance is truncated to int before the check, so with radius 50 a unit at 50.9
            // still gets a shield.
            int dist = (int)Vector2.Distance(XZ, zombieUnit.XZ);
            if (dist > BattleParams.Instance.ShieldRadius) { continue; }

            zombieUnit.Creature.HealthPoints.RestoreFullShield();
        }
    }

    private void SpawnShieldEffects()
    {
        Instantiate(GameController.Instance.BattleEffects.FxDustExplosion,
            transform.position, Quaternion.identity);

        int radius = BattleParams.Instance.ShieldRadius;

        if (!Game.IsProduction && Settings.Instance.LocalSave.IsDebugEffectsOn)
        {
            // radius × 0.707 ≈ radius / √2, which puts the diagonal crosses on the same circle;
            // radius 50 gives 35.35 per axis.
            float cathetus = radius * 0.707f;
            SpawnDebugCross(XYZ + new Vector3(radius, 0, 0));
            SpawnDebugCross(XYZ + new Vector3(-radius, 0, 0));
            SpawnDebugCross(XYZ + new Vector3(0, 0, radius));
            SpawnDebugCross(XYZ + new Vector3(0, 0, -radius));

            SpawnDebugCross(XYZ + new Vector3(cathetus, 0, cathetus));
            SpawnDebugCross(XYZ + new Vector3(-cathetus, 0, -cathetus));

            SpawnDebugCross(XYZ + new Vector3(-cathetus, 0, cathetus));
            SpawnDebugCross(XYZ + new Vector3(cathetus, 0, -cathetus));
        }

        // Ten smoke puffs, each given half the radius by integer division (radius 51 gives 25).
        for (int i = 0; i < 10; i++)
        {
            var smoke = Instantiate(GameController.Instance.BattleEffects.ShielderSmokePrefab);
            smoke.transform.SetParent(GameController.Instance.EffectsParent, false);
            // XYZ, lowered by 12, is used as a local position under EffectsParent.
            smoke.transform.localPosition = XYZ + new Vector3(0, -12, 0);
            smoke.Init(radius / 2);
        }
    }

    private void SpawnDebugCross(Vector3 pos)
    {
        // Y is derived from Z so the cross sits at the sprite height for that depth.
        pos.y = ApplySpriteOffsetY.Get(pos.z);
        var cross = Instantiate(GameController.Instance.BattleEffects.RedCrossPrefab);
        cross.transform.SetParent(GameController.Instance.EffectsParent, false);
        cross.transform.localPosition = pos;
        // After 2 s the cross fades to alpha 0 over 1 s, then its GameObject is destroyed.
        DOTween.ToAlpha(
                                                                () => cross.color,
                                                                c => cross.color = c,
                                                                0f,
                                                                1f
                                                            )
                                                            .SetDelay(2f)
                                                            .OnComplete(() =>
                                                            {
                                                                Destroy(cross.gameObject);
                                                            });
    }
}
