using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of variant clips played in turn over a few sources, so quick repeats overlap.
/// </summary>
public class SoundList : MonoBehaviour
{
    [SerializeField] private List<AudioClip> clips;
    [SerializeField] private List<AudioSource> sources;

    private Action<AudioSource, AudioClip> play;
    private int lastClip = -1;
    private int lastSource = -1;

    public void Init(Action<AudioSource, AudioClip> play)
    {
        this.play = play;
    }

    /// <summary>
    /// Plays a random clip of the list, other than the last one, and the extra clip too when given.
    /// </summary>
    public void PlaySound(AudioClip extra)
    {
        if (clips.Count > 0)
            play(NextSource(), SoundManager.Instance.GetRandomArrayElement(clips, ref lastClip));
        if (extra != null)
            play(NextSource(), extra);
    }

    private AudioSource NextSource()
    {
        lastSource = (lastSource + 1) % sources.Count;
        return sources[lastSource];
    }
}
