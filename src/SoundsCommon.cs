/*
 * Plays menu and GUI sounds through SoundManager.Instance and owns the sources that other sound
 * components borrow. SourceLoot and SourceGuiAddit are exposed read-only so SoundsBattle and
 * SoundsBusUpgrade can play their clips on them via TryPlayOn. Each method pairs one clip with one
 * source, and PlayBusDoors alone takes its source from the caller.
 */
using UnityEngine;

/// <summary>
/// Common sounds.
/// </summary>
public class SoundsCommon : MonoBehaviour
{
    [SerializeField]
    private AudioClip soundButtonTap = null;

    [SerializeField]
    private AudioClip soundMenuShow = null;

    [SerializeField]
    private AudioClip soundRewardExplosion = null;

    [SerializeField]
    private AudioClip soundRewardGained = null;

    [SerializeField]
    private AudioClip soundRewardCounting = null;

    [SerializeField]
    private AudioClip soundTestBZZ = null;
    
    [SerializeField]
    private AudioClip soundBusDoorsOpen = null;

    [SerializeField]
    private AudioClip soundBusDoorsClose = null;

    [SerializeField]
    private AudioSource sourceLoot = null;

    [SerializeField]
    private AudioSource sourceShowMenu = null;

    /// <summary>
    /// Shared GUI source: reward sounds here play on it, as do the crows, PVP reward, gong and bus
    /// upgrade clips from the other components.
    /// </summary>
    [SerializeField]
    private AudioSource sourceGuiAddit = null;

    [SerializeField]
    private AudioSource sourceRewardCounting = null;

    [SerializeField]
    private AudioSource sourceTest = null;

    private SoundManager Manager
    {
        get
        {
            return SoundManager.Instance;
        }
    }

    public AudioSource SourceLoot
    {
        get { return sourceLoot; }
    }

    public AudioSource SourceGuiAddit
    {
        get { return sourceGuiAddit; }
    }

    #region Common
    public void ButtonTap()
    {
        // Button taps share the loot source with the loot and battle-lose sounds.
        Manager.PlaySound(sourceLoot, soundButtonTap);
    }

    public void MenuShow()
    {
        Manager.PlaySound(sourceShowMenu, soundMenuShow);
    }

    public void RewardExplosion()
    {
        Manager.PlaySound(sourceGuiAddit, soundRewardExplosion);
    }

    public void RewardGained()
    {
        Manager.PlaySound(sourceGuiAddit, soundRewardGained);
    }

    public void PlayRewardMenuCounting()
    {
        Manager.PlaySound(sourceRewardCounting, soundRewardCounting);
    }

    public void PlayTestBZZ()
    {
        Manager.PlaySound(sourceTest, soundTestBZZ);
    }

    public void PlayBusDoors(AudioSource source, bool areDoorsOpen)
    {
        // true plays the open clip, false the close clip.
        Manager.PlaySound(source, areDoorsOpen ? soundBusDoorsOpen : soundBusDoorsClose);
    }
    #endregion
}
