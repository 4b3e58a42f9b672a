/*
 * Holds the clips and sources for battle audio and turns game events into calls on the shared
 * SoundManager, which it reaches through SoundManager.Instance on every use. Most methods pair one
 * serialized clip with either a serialized source or a source the caller passes in. Events with
 * several variants pick a clip from a list, and menu-style events borrow a source from the
 * SoundsCommon component through TryPlayOn. Awake wires the two SoundLists to the manager's
 * PlaySound and registers checkers for the sandstorm and rain sources, so it must run before those
 * are used. Sandstorm volume is faded by a DOTween tween kept in a field.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Battle sounds.
/// </summary>
public class SoundsBattle : MonoBehaviour
{
    #region Fierds
    [SerializeField]
    private AudioClip soundLoot = null;

    [SerializeField]
    private AudioClip soundBattleLoose = null;

    /// <summary>
    /// Weapon clips are chosen by WeaponShoot, and soundWeaponTurret plays through a caller's
    /// SoundList instead of a source.
    /// </summary>
    [SerializeField]
    private AudioClip soundWeaponPistol = null;
    [SerializeField]
    private AudioClip soundWeaponRifle = null;
    [SerializeField]
    private AudioClip soundWeaponSpas = null;
    [SerializeField]
    private AudioClip soundWeaponShotgun = null;
    [SerializeField]
    private AudioClip soundWeaponUzi = null;
    [SerializeField]
    private AudioClip soundWeaponMp5 = null;
    [SerializeField]
    private AudioClip soundWeaponAK47 = null;
    [SerializeField]
    private AudioClip soundWeaponTurret = null;
    [SerializeField]
    private AudioClip soundWeaponTaser = null;

    [SerializeField]
    private AudioClip soundWitchCry = null;
    [SerializeField]
    private AudioClip soundSmoker = null;
    [SerializeField]
    private AudioClip soundUseMedkit = null;

    [SerializeField]
    private AudioClip soundCrows = null;
    [SerializeField]
    private AudioClip soundBuff = null;
    [SerializeField]
    private AudioClip soundStar = null;

    [SerializeField]
    private AudioClip soundZombieDogDeath = null;
    [SerializeField]
    private AudioClip soundBarrelHit = null;

    [SerializeField]
    private AudioClip soundUnitSmalllExplosion = null;
    [SerializeField]
    private AudioClip soundFreezeBlast = null;
    [SerializeField]
    private AudioClip soundBarrelExplosion = null;
    [SerializeField]
    private AudioClip soundPoisonDamage = null;
    [SerializeField]
    private AudioClip soundFireDamage = null;

    [SerializeField]
    private AudioClip soundMeleeCritJailer = null;
    [SerializeField]
    private AudioClip soundMeleeCritAttack = null;
    [SerializeField]
    private AudioClip soundMeleeAttackZombie = null;

    [SerializeField]
    private AudioClip soundRangeHit = null;

    [SerializeField]
    private AudioClip soundSawStart = null;
    [SerializeField]
    private AudioClip soundSawLoop = null;
    [SerializeField]
    private AudioClip soundSawRelease = null;

    [SerializeField]
    private AudioClip soundBusSlows = null;
    [SerializeField]
    private AudioClip soundBusMoving = null;

    [SerializeField]
    private AudioClip soundBaseExplosion = null;

    [SerializeField]
    private AudioClip soundVanKick = null;
    [SerializeField]
    private AudioClip soundBossKick = null;
    [SerializeField]
    private AudioClip soundLighting = null;
    [SerializeField]
    private AudioClip soundMolotov = null;
    [SerializeField]
    private AudioClip soundMinigun = null;
    [SerializeField]
    private AudioClip soundKamikazeCharge = null;
    [SerializeField]
    private AudioClip soundFlamethrower = null;
    [SerializeField]
    private AudioClip soundTelecineticBlast = null;
    [SerializeField]
    private AudioClip soundShielderSneeze = null;
    [SerializeField]
    private AudioClip soundGrenadeBlast = null;
    [SerializeField]
    private AudioClip soundFinalWaveStart = null;
    [SerializeField]
    private AudioClip soundDemonEating = null;
    [SerializeField]
    private AudioClip soundSphereAgression = null;
    [SerializeField]
    private AudioClip soundSphereDeath = null;
    [SerializeField]
    private AudioClip soundAlienCopHeal = null;
    [SerializeField]
    private AudioClip soundInsectJump = null;
    [SerializeField]
    private AudioClip soundInsectFall = null;
    [SerializeField]
    private AudioClip soundInsectDeath = null;
    [SerializeField]
    private AudioClip soundHatching = null;
    [SerializeField]
    private AudioClip soundEggDeath = null;
    [SerializeField]
    private AudioClip soundObjectExplosion = null;
    [SerializeField]
    private AudioClip soundTurretDetect = null;
    [SerializeField]
    private AudioClip soundCephStart = null;
    [SerializeField]
    private AudioClip soundCephMelee = null;
    [SerializeField]
    private AudioClip soundCephUlt = null;
    [SerializeField]
    private AudioClip soundRain = null;

    [SerializeField]
    private AudioClip soundPVPReward = null;
    [SerializeField]
    private AudioClip soundPVPStartGong = null;
    [SerializeField]
    private AudioClip soundPVPStarWithoutWin = null;

    /// <summary>
    /// Initialised in Awake with Manager.PlaySound as its play callback; MeleeHit and ObjectHit
    /// play through it rather than through a source field.
    /// </summary>
    [SerializeField]
    private SoundList soundsMeleeAttacksHumans = null;

    [SerializeField]
    private SoundList soundsObjectHit = null;

    /// <summary>
    /// Variant lists are indexed with UnityEngine.Random.Range(0, Count), so each must hold at
    /// least one clip: an empty list yields index 0 and the lookup throws.
    /// </summary>
    [SerializeField]
    private List<AudioClip> soundsCommonZombieDeath = null;
    [SerializeField]
    private List<AudioClip> soundsCommonHumanManDeath = null;
    [SerializeField]
    private List<AudioClip> soundsCommonHumanWomenDeath = null;
    [SerializeField]
    private List<AudioClip> soundsCarBumperZombieDeath = null;
    [SerializeField]
    private List<AudioClip> soundsBigZombieDeath = null;
    [SerializeField]
    private List<AudioClip> soundsBarricadeHit = null;
    [SerializeField]
    private List<AudioClip> soundsThunder = null;

    /// <summary>
    /// Several methods share these sources. For example, sourceZombieDeath plays common, dog,
    /// car-bumper, sphere, insect and egg deaths, and sourceBarrel plays barrel hits, explosions,
    /// nitrogen blasts and barrel fire damage.
    /// </summary>
    [SerializeField]
    private AudioSource sourceUseMedkit = null;
    [SerializeField]
    private AudioSource sourceBuff = null;
    [SerializeField]
    private AudioSource sourceZombieDeath = null;
    [SerializeField]
    private AudioSource sourceBigZombieDeath = null;
    [SerializeField]
    private AudioSource sourceHumanDeath = null;
    [SerializeField]
    private AudioSource sourceBarrel = null;

    [SerializeField]
    private AudioSource sourceZombieAttack = null;
    [SerializeField]
    private AudioSource sourceHumanAttack = null;
    [SerializeField]
    private AudioSource sourceVanKick = null;
    [SerializeField]
    private AudioSource sourceBattleEffects = null;
    [SerializeField]
    private AudioSource sourceFinalWave = null;

    [SerializeField]
    private AudioSource sourceSandstorm = null;

    [SerializeField]
    private AudioSource sourceRain = null;
    [SerializeField]
    private AudioSource sourceThunder = null;

    /// <summary>
    /// Pool for star sounds; Star and PVPStarWithoutWin pass the whole list to
    /// PlayOnFreeAudioSource instead of a single source.
    /// </summary>
    [SerializeField]
    private List<AudioSource> sourcesStars = null;
    #endregion

    #region Variables
    /// <summary>
    /// Current sandstorm volume fade, or null; SetSandStormState kills it before starting another,
    /// and the tween's OnKill sets it back to null.
    /// </summary>
    private Tween sandStormTween = null;
    /// <summary>
    /// Maps a human creature type to its special melee crit clip; filled in Awake with only the
    /// jailer entry, and read by SpecialMeleeHit.
    /// </summary>
    private readonly Dictionary<CreatureTemplate.CreatureType, AudioClip> specialHumanMeleeCritClips = new Dictionary<CreatureTemplate.CreatureType, AudioClip>();
    /// <summary>
    /// Last index picked from soundsBarricadeHit, passed by ref to GetRandomArrayElement so it
    /// persists between calls; it starts at -1, which matches no list index.
    /// </summary>
    private int lastBarricadeHitSoundPlayed = -1;
    /// <summary>
    /// Same role as lastBarricadeHitSoundPlayed, but for soundsThunder.
    /// </summary>
    private int lastThunderSoundPlayed = -1;
    #endregion

    /// <summary>
    /// Looked up on each access rather than cached, so every call goes to whatever
    /// SoundManager.Instance holds at that moment.
    /// </summary>
    private SoundManager Manager
    {
        get { return SoundManager.Instance; }
    }

    #region Unity calls
    /// <summary>
    /// SoundManager.Instance must already be set when this runs, or the first Manager access throws
    /// and the lists, crit map and checkers stay unset.
    /// </summary>
    void Awake()
    {
        soundsMeleeAttacksHumans.Init(Manager.PlaySound);
        soundsObjectHit.Init(Manager.PlaySound);

        // Only the jailer gets a special crit clip, so other human types make SpecialMeleeHit play
        // nothing.
        specialHumanMeleeCritClips.Add(CreatureTemplate.CreatureType.h_jailer, soundMeleeCritJailer);

        // The checker callback receives a paused flag and returns whether the source may play; the
        // sandstorm is allowed whenever the battle isn't paused.
        Manager.AddBattleAudioChecker(sourceSandstorm, paused => {
            return !paused;
        });

        // Rain also needs RainEffect.Active, so an unpaused battle without active rain still
        // reports false for this source.
        Manager.AddBattleAudioChecker(sourceRain, paused => {
            return !paused && RainEffect.Active;
        });
    }
    #endregion

    #region Menu
    /// <summary>
    /// Borrows SoundsCommon's loot source through TryPlayOn; the lambda runs with the SoundsCommon
    /// instance the manager supplies.
    /// </summary>
    public void DoLoot()
    {
        Manager.TryPlayOn<SoundsCommon>( m => {
            Manager.PlaySound(m.SourceLoot, soundLoot);
        });
    }

    /// <summary>
    /// Battle loss sound.
    /// </summary>
    public void PlayBattleLose()
    {
        // Shares the loot source with DoLoot and SoundsCommon.ButtonTap.
        Manager.TryPlayOn<SoundsCommon>(m =>
        {
            Manager.PlaySound(m.SourceLoot, soundBattleLoose);
        });
    }
    #endregion

    #region Base
    public void UseMedkit()
    {
        Manager.PlaySound(sourceUseMedkit, soundUseMedkit);
    }

    /// <summary>
    /// Plays the crows clip on SoundsCommon's GuiAddit source; the separate final-wave start clip
    /// goes through PlayFinalWaveStart on sourceFinalWave.
    /// </summary>
    public void FinalWave()
    {
        Manager.TryPlayOn<SoundsCommon>(m =>
        {
            Manager.PlaySound(m.SourceGuiAddit, soundCrows);
        });
    }

    public void BuffBattle()
    {
        Manager.PlaySound(sourceBuff, soundBuff);
    }

    public void Star()
    {
        Manager.PlayOnFreeAudioSource(sourcesStars, soundStar);
    }
    #endregion

    #region Die
    public void CommonZombieDeath()
    {
        // Random.Range with int arguments excludes the upper bound: with 3 clips it returns 0, 1
        // or 2, so the index stays inside the list.
        AudioClip sound = soundsCommonZombieDeath[UnityEngine.Random.Range(0, soundsCommonZombieDeath.Count)];
        Manager.PlaySound(sourceZombieDeath, sound);
    }

    public void DogZombieDeath()
    {
        Manager.PlaySound(sourceZombieDeath, soundZombieDogDeath);
    }

    public void CarBumperZombieDeath()
    {
        AudioClip sound = soundsCarBumperZombieDeath[UnityEngine.Random.Range(0, soundsCarBumperZombieDeath.Count)];
        Manager.PlaySound(sourceZombieDeath, sound);
    }

    public void BigZombieDeath()
    {
        Manager.PlaySound(sourceBigZombieDeath, soundsBigZombieDeath[UnityEngine.Random.Range(0, soundsBigZombieDeath.Count)]);
    }

    public void PlayHumanDeath(CreatureTemplate.CreatureGender gender)
    {
        // Any gender other than Female uses the male list.
        List<AudioClip> sounds = (gender == CreatureTemplate.CreatureGender.Female) ? soundsCommonHumanWomenDeath : soundsCommonHumanManDeath;
        AudioClip sound = sounds[UnityEngine.Random.Range(0, sounds.Count)];
        Manager.PlaySound(sourceHumanDeath, sound);
    }

    public void BarricadeAttacked(List<AudioSource> audioSources)
    {
        // Unlike the plain random picks above, this goes through GetRandomArrayElement with the
        // stored last index and plays on the caller's list of sources rather than a field.
        Manager.PlayOnFreeAudioSource(audioSources, Manager.GetRandomArrayElement(soundsBarricadeHit, ref lastBarricadeHitSoundPlayed));
    }

    public void BarrelHit()
    {
        Manager.PlaySound(sourceBarrel, soundBarrelHit);
    }

    /// <summary>
    /// The caller supplies the source here, as in most of the Units methods below.
    /// </summary>
    public void CephStart(AudioSource source)
    {
        Manager.PlaySound(source, soundCephStart);
    }

    public void CephMelee(AudioSource source)
    {
        Manager.PlaySound(source, soundCephMelee);
    }

    public void CephUlt(AudioSource source)
    {
        Manager.PlaySound(source, soundCephUlt);
    }
    #endregion

    #region Units
    public void SmallExplosion(AudioSource source)
    {
        Manager.PlaySound(source, soundUnitSmalllExplosion);
    }

    public void NitrogenExplosion()
    {
        Manager.PlaySound(sourceBarrel, soundFreezeBlast);
    }

    public void BarrelExplosion()
    {
        Manager.PlaySound(sourceBarrel, soundBarrelExplosion);
    }

    public void PoisonDamage(AudioSource source)
    {
        Manager.PlaySound(source, soundPoisonDamage);
    }

    public void PlayFireDamage(ICommonBehaviour dealer)
    {
        // A unit with a battle unit plays on that unit's own source and skips the fire tick while
        // that source is busy.
        CommonUnitBehaviour unit = dealer as CommonUnitBehaviour;
        if (unit != null && unit.BattleUnit != null)
        {
            if (!unit.BattleUnit.AudioSource.isPlaying)
            {
                Manager.PlaySound(unit.BattleUnit.AudioSource, soundFireDamage);
            }
            // Returns even when the source was busy, so a unit never falls through to the barrel
            // source.
            return;
        }

        // Barrels share sourceBarrel; any other dealer type, or null, plays nothing.
        BarrelBehaviour barrel = dealer as BarrelBehaviour;
        if (barrel != null)
        {
            Manager.PlaySound(sourceBarrel, soundFireDamage);
            return;
        }        
    }

    public void SpecialMeleeHit(ICommonBehaviour dealer, AudioSource source)
    {
        // Null or non-human dealers play nothing, and humans play only if their creature type has
        // a registered clip.
        if (dealer != null && dealer.Type == UnitType.Human)
        {
            AudioClip sound = null;
            if (specialHumanMeleeCritClips.TryGetValue(dealer.CreatureType, out sound))
            {
                Manager.PlaySound(source, sound);
            }
        }
    }

    public void MeleeHit(bool isCritical, ICommonBehaviour dealer)
    {
        // Humans go through the SoundList, which receives the crit clip or null for a normal hit;
        // null and non-human dealers take the else branch.
        if (dealer != null && dealer.Type == UnitType.Human)
        {
            AudioClip critSound = (isCritical) ? soundMeleeCritAttack : null;
            soundsMeleeAttacksHumans.PlaySound(critSound);
        }
        else
        {
            // Non-humans swap the normal zombie clip for the crit clip on critical hits, e.g.
            // isCritical true plays soundMeleeCritAttack on sourceZombieAttack.
            AudioClip sound = (isCritical) ? soundMeleeCritAttack : soundMeleeAttackZombie;
            Manager.PlaySound(sourceZombieAttack, sound);
        }
    }

    public void ObjectHit()
    {
        // Passes null as the extra clip, the same as a non-critical human melee hit.
        soundsObjectHit.PlaySound(null);
    }

    public void ObjectExplosion(AudioSource source)
    {
        Manager.PlaySound(source, soundObjectExplosion);
    }

    /// <summary>
    /// The clip is the same either way and only the source differs; a null dealer uses the zombie
    /// source.
    /// </summary>
    public void RangeHit(ICommonBehaviour dealer)
    {
        if (dealer != null && dealer.Type == UnitType.Human)
        {
            Manager.PlaySound(sourceHumanAttack, soundRangeHit);
        }
        else
        {
            Manager.PlaySound(sourceZombieAttack, soundRangeHit);
        }        
    }
      
    /// <summary>
    /// Maps the weapon type to a clip and plays it on the caller's source; Smoker is mapped here
    /// too, and types without a case play nothing.
    /// </summary>
    public void WeaponShoot(AudioSource source, Weapon.WeaponType type, SoundList soundList = null)
    {
        AudioClip sound;
        switch (type)
        {
            case Weapon.WeaponType.Pistol:
                sound = soundWeaponPistol;
                break;
            case Weapon.WeaponType.Shotgun:
                sound = soundWeaponShotgun;
                break;
            case Weapon.WeaponType.Mp5:
                sound = soundWeaponMp5;
                break;
            case Weapon.WeaponType.Uzi:
                sound = soundWeaponUzi;
                break;
            case Weapon.WeaponType.Rifle:
                sound = soundWeaponRifle;
                break;
            case Weapon.WeaponType.Spas:
                sound = soundWeaponSpas;
                break;
            case Weapon.WeaponType.Smoker:
                sound = soundSmoker;
                break;
            case Weapon.WeaponType.AK47:
                sound = soundWeaponAK47;
                break;
            case Weapon.WeaponType.Taser:
                sound = soundWeaponTaser;
                break;
            // Turret bypasses source and plays through soundList, so callers shooting a turret
            // must pass a list; source is unused on this path.
            case Weapon.WeaponType.Turret:
                soundList.PlaySound(soundWeaponTurret);
                return;
            default:
                return;
        }

        Manager.PlaySound(source, sound);
    }

    public void PlaySaw(SawSoundController.State state, AudioSource source)
    {
        // None stops the source; Start, Loop and Release each play their clip on it, and any other
        // state leaves it untouched.
        switch (state)
        {
            case SawSoundController.State.None:
                Manager.StopPlaying(source);
                break;
            case SawSoundController.State.Start:
                Manager.PlaySound(source, soundSawStart);
                break;
            case SawSoundController.State.Loop:
                Manager.PlaySound(source, soundSawLoop);
                break;
            case SawSoundController.State.Release:
                Manager.PlaySound(source, soundSawRelease);
                break;
        }
    }

    public void WitchCry(AudioSource source)
    {
        Manager.PlaySound(source, soundWitchCry);
    }

    public void PlayBusSound(AudioSource source, CommonCar.State busState)
    {
        // Only Slows and Moving have clips; other states leave the source as it is.
        switch (busState)
        {
            case CommonCar.State.Slows:
                Manager.PlaySound(source, soundBusSlows);
                break;
            case CommonCar.State.Moving:
                Manager.PlaySound(source, soundBusMoving);
                break;
            default:
                break;
        }
    }


    public void PlayBaseExplosion(AudioSource audioSource)
    {
        Manager.PlaySound(audioSource, soundBaseExplosion);
    }
    #endregion

    public void PlayVanKick()
    {
        Manager.PlaySound(sourceVanKick, soundVanKick);
    }

    public void PlayBossKick(AudioSource source)
    {
        Manager.PlaySound(source, soundBossKick);
    }

    public void PlayLightning(AudioSource source)
    {
        Manager.PlaySound(source, soundLighting);
    }

    public void PlayMolotov(AudioSource source)
    {
        Manager.PlaySound(source, soundMolotov);
    }

    public void PlayMinigun(AudioSource source)
    {
        // Skips the call while the source is still playing, so repeated triggers during sustained
        // fire issue no new play while the clip runs.
        if (source.isPlaying)
        {
            return;
        }

        Manager.PlaySound(source, soundMinigun);
    }

    public void PlayKamikazeCharge(AudioSource source)
    {
        Manager.PlaySound(source, soundKamikazeCharge);
    }

    public void PlayFlamethrower(AudioSource source)
    {
        Manager.PlaySound(source, soundFlamethrower);
    }

    public void PlayTelecineticBlast(AudioSource source)
    {
        Manager.PlaySound(source, soundTelecineticBlast);
    }

    public void PlayShielderSneeze(AudioSource source)
    {
        Manager.PlaySound(source, soundShielderSneeze);
    }

    /// <summary>
    /// Uses this component's own battle-effects source, unlike the caller-supplied sources of most
    /// neighbouring methods.
    /// </summary>
    public void PlayGrenadeBlast()
    {
        Manager.PlaySound(sourceBattleEffects, soundGrenadeBlast);
    }

	public void PlayFinalWaveStart()
	{
		Manager.PlaySound(sourceFinalWave, soundFinalWaveStart);
	}

	public void PlayDemonEating(AudioSource source)
	{
        Manager.PlaySound(source, soundDemonEating);
	}

	public void PlaySphereAgression(AudioSource source)
	{
        Manager.PlaySound(source, soundSphereAgression);
	}

	/// <summary>
	/// Sphere, insect and egg deaths share sourceZombieDeath with the zombie death sounds.
	/// </summary>
	public void PlaySphereDeath()
	{
        Manager.PlaySound(sourceZombieDeath, soundSphereDeath);
	}

	public void PlayAlienCopHeal(AudioSource source)
	{
        Manager.PlaySound(source, soundAlienCopHeal);
	}

	public void PlayInsectJump(AudioSource source)
	{
        Manager.PlaySound(source, soundInsectJump);
	}

	public void PlayInsectFall(AudioSource source)
	{
        Manager.PlaySound(source, soundInsectFall);
	}

	public void PlayInsectDeath()
	{
        Manager.PlaySound(sourceZombieDeath, soundInsectDeath);
	}

	public void PlayHatching(AudioSource source)
	{
        Manager.PlaySound(source, soundHatching);
	}

	public void PlayEggDeath()
	{
        Manager.PlaySound(sourceZombieDeath, soundEggDeath);
	}

    public void PlayTurretDetect(AudioSource source)
    {
        Manager.PlaySound(source, soundTurretDetect);
    }

    /// <summary>
    /// The PVP reward and gong both borrow SoundsCommon's GuiAddit source.
    /// </summary>
    public void PVPReward()
    {
        Manager.TryPlayOn<SoundsCommon>(m =>
        {
            Manager.PlaySound(m.SourceGuiAddit, soundPVPReward);
        });
    }

    public void PVPStartGong()
    {
        Manager.TryPlayOn<SoundsCommon>(m =>
        {
            Manager.PlaySound(m.SourceGuiAddit, soundPVPStartGong);
        });
    }

    public void PVPStarWithoutWin()
    {
        Manager.PlayOnFreeAudioSource(sourcesStars, soundPVPStarWithoutWin);
    }

    public void PlayRain()
    {
        // Looped; the checker registered in Awake for this source also depends on
        // RainEffect.Active.
        Manager.PlaySound(sourceRain, soundRain, loop: true);
    }

    public void PlayThunder()
    {
        // Picks through GetRandomArrayElement with lastThunderSoundPlayed kept between calls, like
        // the barricade hits.
        Manager.PlaySound(sourceThunder, Manager.GetRandomArrayElement(soundsThunder, ref lastThunderSoundPlayed));
    }

    #region Sandstorm
    /// <summary>
    /// Fades the sandstorm source linearly over duration seconds according to state; Raising with
    /// duration 2 sets volume 0, starts playback, and reaches 0.5 after one second and 1 after two.
    /// </summary>
    public void SetSandStormState(SandEffect.SandStormState state, float duration)
    {
        // Kills any running fade first so two tweens never drive the volume at once, e.g. when
        // Disappear arrives mid-Raise.
        TweenUtils.KillAndNull(ref sandStormTween, false);
        
        switch (state)
        {
            case SandEffect.SandStormState.Raising:
                sourceSandstorm.volume = 0;
                // Volume is zeroed before Play so the sound starts silent rather than at the last
                // volume.
                sourceSandstorm.Play();
                sandStormTween = DOTween.To(() => sourceSandstorm.volume, v => sourceSandstorm.volume = v, 1, duration)
                    .OnKill(() => sandStormTween = null)
                    .SetEase(Ease.Linear);
                break;
            // Active snaps to full volume, which also finishes a fade that was killed above.
            case SandEffect.SandStormState.Active:
                sourceSandstorm.volume = 1;
                break;
            case SandEffect.SandStormState.Disappear:
                // Fades from the current volume, so a Disappear during Raising starts from the
                // partial level; the source keeps playing at zero until None stops it.
                sandStormTween = DOTween.To(() => sourceSandstorm.volume, v => sourceSandstorm.volume = v, 0, duration)
                    .OnKill(() => sandStormTween = null)
                    .SetEase(Ease.Linear);
                break;
            case SandEffect.SandStormState.None:
                sourceSandstorm.Stop();
                break;
            default:
                // Any enum value outside these four throws rather than leaving the sound
                // unchanged.
                throw new Exception("Unexpected state for sand storm sounds: " + state);
        }
    }
    #endregion
}
