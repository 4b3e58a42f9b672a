/*
 * Plays music on one source. PlayMusic and StopMusic cancel any running fade first, FadeMusic
 * tweens the volume between two values, and pause and resume keep the clip's position. The last
 * instance to wake becomes Instance and clears it only while it is still that one.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Plays the music: one looping track at a time on its own source.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    public enum MusicTrack
    {
        BattlePveNormal,
        Christmas
    }

    public class FadeSettings
    {
        public FadeSettings(float duration, float from, float to)
        {
            Duration = duration;
            From = from;
            To = to;
        }

        public float Duration { get; private set; }

        public float From { get; private set; }

        public float To { get; private set; }
    }

    [SerializeField] private AudioSource musicSource;
    // One clip per MusicTrack, in the enum's order.
    [SerializeField] private AudioClip[] tracks;
    [SerializeField] private float musicVolume = 1f;

    private Tween fadeTween;

    public static AudioPlayer Instance { get; private set; }

    public float MusicVolume
    {
        get { return musicVolume; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(Instance, this))
            Instance = null;
    }

    public void PlayMusic(MusicTrack track)
    {
        TweenUtils.KillAndNull(ref fadeTween);
        // The enum value indexes the clip array, so a track with no clip at its index throws
        // IndexOutOfRangeException; Christmas (1) needs two clips.
        musicSource.clip = tracks[(int)track];
        musicSource.loop = true;
        // Puts back the configured volume after any earlier fade.
        musicSource.volume = musicVolume;
        musicSource.Play();
    }

    public void StopMusic()
    {
        TweenUtils.KillAndNull(ref fadeTween);
        musicSource.Stop();
    }

    public void PauseMusic()
    {
        musicSource.Pause();
    }

    public void ResumeMusic()
    {
        musicSource.UnPause();
    }

    public void FadeMusic(FadeSettings settings)
    {
        TweenUtils.KillAndNull(ref fadeTween);
        musicSource.volume = settings.From;
        // SetUpdate(true) runs the fade on unscaled time, so it keeps going while Time.timeScale
        // is zero.
        fadeTween = musicSource.DOFade(settings.To, settings.Duration).SetUpdate(true);
    }
}
