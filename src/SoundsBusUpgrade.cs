/*
 * Plays bus upgrade sounds (spray, part mount and part unmount) by borrowing SoundsCommon's
 * GuiAddit source through SoundManager.TryPlayOn, so it owns no sources of its own.
 */
using UnityEngine;

/// <summary>
/// Busupgrade sounds.
/// </summary>
public class SoundsBusUpgrade : MonoBehaviour
{
    [SerializeField]
    private AudioClip soundBusSpray = null;

    [SerializeField]
    private AudioClip soundBusPartMount = null;

    [SerializeField]
    private AudioClip soundBusPartUnMount = null;

    private SoundManager Manager
    {
        get
        {
            return SoundManager.Instance;
        }
    }

    #region BusUpgarde
    public void PlayBusSpray()
    {
        Manager.TryPlayOn<SoundsCommon>(m =>
        {
            Manager.PlaySound(m.SourceGuiAddit, soundBusSpray);
        });
    }

    public void PlayBusPartMount(bool isMounted)
    {
        Manager.TryPlayOn<SoundsCommon>( m =>
        {
            // true plays the mount clip, false the unmount clip.
            Manager.PlaySound(m.SourceGuiAddit, isMounted ? soundBusPartMount : soundBusPartUnMount);
        });
    }
    #endregion
}
