/*
 * Adds a flame particle effect and a looping flame sound to a ranged human, both driven by the
 * animation: the fire clip starts them and any other clip stops them. InitHuman creates the effect
 * under the sprite container and mirrors it whenever the move direction changes. It also records
 * the effect's initial x velocity and the weapon range. When the sand effect is enabled, both are
 * scaled down according to the wind. The separate audio source is stopped on Destroy, and the wind
 * handler is removed in OnDestroy.
 */
using UnityEngine;
 
public class FlamethrowerBehaviour : HumanRangeBehaviour
{
    /// <summary>
    /// Local offsets for facing right (x direction 1) and for any other direction; the matching
    /// negative x scale below mirrors the effect.
    /// </summary>
    private static readonly Vector3 FireEffectOffsetNormal = new Vector3(14f, 30f, -0.1f);
    private static readonly Vector3 FireEffectOffsetFlipped = new Vector3(-44f, 30f, -0.1f);
 
    private static readonly Vector3 FireEffectScaleNormal = new Vector3(1f, 1f, 1f);
    private static readonly Vector3 FireEffectScaleFlipped = new Vector3(-1f, 1f, 1f);
 
    private ParticleSystem FireEffect { get; set; }
    private AudioSource FlamethrowerSource { get; set; }
 
    private float initialFireVelocity;
    private float initialFireRange;
 
    public override void InitHuman(Spawner.SpawnInfo info)
    {
        base.InitHuman(info);
 
        FireEffect = Object.Instantiate(GameController.Instance.BattleEffects.FlamethrowerFire);
        // worldPositionStays false keeps the effect's local transform relative to the sprite
        // container.
        FireEffect.transform.SetParent(info.BattleUnit.SpriteContainer.transform, false);
 
        Targeter.MoveDirectionSetEvent += OnMoveDirectionSetEvent;
        OnMoveDirectionSetEvent();
 
        FireEffect.Stop();
 
        // Captured once, so OnWindChanged always scales from the originals instead of compounding
        // earlier changes.
        initialFireVelocity = FireEffect.velocityOverLifetime.xMultiplier;
        initialFireRange = Creature.Weapon.RangeRadius;
 
        if (GameController.Instance.BackgroundManager.SandEffect.IsEnabled)
        {
            GameController.Instance.BackgroundManager.SandEffect.WindChanged += OnWindChanged;
            OnWindChanged(GameController.Instance.BackgroundManager.SandEffect.IsStrongWind);
        }
 
        FlamethrowerSource = info.BattleUnit.gameObject.AddComponent<AudioSource>();
        SoundManager.Instance.SetBattleMixerGroupToSource(FlamethrowerSource);
        FlamethrowerSource.loop = true;
 
        SoundManager.Instance.AddBattleAudioChecker(FlamethrowerSource, paused => {return !paused;});
    }
 
    private void OnMoveDirectionSetEvent()
    {
        int moveDirectionX = Targeter.MoveDirectionX;
 
        FireEffect.transform.localPosition = moveDirectionX == 1 ? FireEffectOffsetNormal : FireEffectOffsetFlipped;
        FireEffect.transform.localScale = moveDirectionX == 1 ? FireEffectScaleNormal : FireEffectScaleFlipped;
    }
 
    private void OnWindChanged(bool enable)
    {
        var velocityOverLifetime = FireEffect.velocityOverLifetime;
        // Example: with an initial range of 200, strong wind gives 20 and normal wind gives 100;
        // without the sand effect the full 200 is kept.
        if (enable)
        {
            velocityOverLifetime.xMultiplier = initialFireVelocity * 0.1f;
            Creature.Weapon.RangeRadius = initialFireRange * 0.1f;
        }
        else
        {
            velocityOverLifetime.xMultiplier = initialFireVelocity * 0.5f;
            Creature.Weapon.RangeRadius = initialFireRange * 0.5f;
        }
    }
 
    public override void ClipChangingCallback(int clip)
    {
        base.ClipChangingCallback(clip);
 
        // Clip callbacks that arrive before FireEffect exists are ignored.
        if (FireEffect == null)
            return;
 
        if (clip == ClipFire)
        {
            FireEffect.Play();
            FlamethrowerSound(true);
        }
        else
        {
            FireEffect.Stop();
            FlamethrowerSound(false);
        }
    }
 
    private void FlamethrowerSound(bool activate)
    {
        if (FlamethrowerSource == null)
            return;
 
        // Nothing happens when the source is already in the requested state, so repeated clip
        // changes do not restart the loop.
        if (activate == FlamethrowerSource.isPlaying)
            return;
 
        if (activate)
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayFlamethrower(FlamethrowerSource));
        else
            SoundManager.Instance.StopPlaying(FlamethrowerSource);
    }
 
    private void OnDestroy()
    {
        if (GameController.Instance != null)
            GameController.Instance.BackgroundManager.SandEffect.WindChanged -= OnWindChanged;
    }
 
    public override void Destroy()
    {
        // The flame sound is stopped before the base teardown runs.
        FlamethrowerSound(false);
 
        base.Destroy();
    }
 
    protected override bool WillOnlyMeleeAttackTarget(ICommonBehaviour target)
    {
        // Only in PvP; true when the target's resist to this weapon's damage type is 1 or more,
        // e.g. 1.0 returns true and 0.9 returns false.
        if (GameController.Settings.Mode != GameController.Mode.PvP)
            return false;
 
        var resist = target.GetResist(Creature.Weapon.Damage.Type);
        return resist >= 1f;
    }
}
