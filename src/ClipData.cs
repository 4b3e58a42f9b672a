/*
 * Lists the animator state ids that the code plays. Each id is the state name's hash from
 * Animator.StringToHash, computed once when the class is first used. BattleUnit.GetClip returns 0
 * for a hash the unit's animator lacks. Playing such a clip counts as ended at once. A name here
 * must match an animator state exactly, or that clip never plays.
 */
using UnityEngine;

/// <summary>
/// The ids of the animator states that the code plays: a clip id is its state's name hash.
/// </summary>
public static class ClipData
{
    public static readonly int HashSpawn = Animator.StringToHash("Spawn");
    public static readonly int HashSpawn2 = Animator.StringToHash("Spawn2");
    public static readonly int HashIdle = Animator.StringToHash("Idle");
    /// <summary>
    /// BattleUnit.FixedUpdate paces only Move and Move2 by the tracked speed divided by the default
    /// speed; for example, 60 against 120 runs them at 0.5.
    /// </summary>
    public static readonly int HashMove = Animator.StringToHash("Move");
    public static readonly int HashMove2 = Animator.StringToHash("Move2");
    public static readonly int HashDeath = Animator.StringToHash("Death");
    public static readonly int HashAim = Animator.StringToHash("Aim");
    public static readonly int HashFire = Animator.StringToHash("Fire");
    public static readonly int HashFireMinigun = Animator.StringToHash("FireMinigun");
    public static readonly int HashReload = Animator.StringToHash("Reload");
    public static readonly int HashReload2 = Animator.StringToHash("Reload2");
    public static readonly int HashAppear = Animator.StringToHash("Appear");
    public static readonly int HashDisappear = Animator.StringToHash("Disappear");
    public static readonly int HashSpecial = Animator.StringToHash("Special");
    public static readonly int HashSpecialStart = Animator.StringToHash("SpecialStart");
    public static readonly int HashSpecialIdle = Animator.StringToHash("SpecialIdle");
    public static readonly int HashMelee = Animator.StringToHash("Melee");
    public static readonly int HashMelee2 = Animator.StringToHash("Melee2");
    public static readonly int HashMeleeCritical = Animator.StringToHash("MeleeCritical");
    public static readonly int HashMeleeSpecial = Animator.StringToHash("MeleeSpecial");
    public static readonly int HashGreen = Animator.StringToHash("Green");
}
