using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Loads the sound sets on demand and plays their clips; the battle group can be paused, faded and
/// reset, and all sound is suspended while an ad runs.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public enum SoundBundle
    {
        SoundsBattle,
        SoundsCommon,
        SoundsBusUpgrade
    }

    private const string BattleVolumeParameter = "BattleVolume";
    private const float FullVolume = 0f;
    private const float MutedVolume = -80f;

    // One prefab per SoundBundle, in the enum's order.
    [SerializeField] private GameObject[] bundles;
    [SerializeField] private AudioMixerGroup masterGroup;
    [SerializeField] private AudioMixerGroup battleGroup;
    [SerializeField] private float battleFadeDuration = 1f;

    private GameObject[] loaded;
    private readonly Dictionary<AudioSource, Func<bool, bool>> battleAudioCheckers = new Dictionary<AudioSource, Func<bool, bool>>();
    private readonly List<AudioSource> pausedSources = new List<AudioSource>();
    private Tween battleFade;
    private int suspendSoundsCounter;

    public static SoundManager Instance { get; private set; }

    private float BattleVolume
    {
        get
        {
            float volume;
            battleGroup.audioMixer.GetFloat(BattleVolumeParameter, out volume);
            return volume;
        }
        set { battleGroup.audioMixer.SetFloat(BattleVolumeParameter, value); }
    }

    private void Awake()
    {
        Instance = this;
        loaded = new GameObject[bundles.Length];
    }

    private void OnDestroy()
    {
        TweenUtils.KillAndNull(ref battleFade);
        if (ReferenceEquals(Instance, this))
            Instance = null;
    }

    /// <summary>
    /// The loaded set of type T, loading its bundle first if needed; null when no bundle holds one.
    /// </summary>
    public T TryGetSoundManager<T>() where T : MonoBehaviour
    {
        for (int i = 0; i < bundles.Length; i++)
        {
            if (bundles[i] == null || bundles[i].GetComponent<T>() == null)
                continue;

            if (loaded[i] == null)
            {
                loaded[i] = Instantiate(bundles[i], transform, false);
                loaded[i].name = bundles[i].name;
            }
            return loaded[i].GetComponent<T>();
        }
        return null;
    }

    public void TryPlayOn<T>(Action<T> play) where T : MonoBehaviour
    {
        T sounds = TryGetSoundManager<T>();
        if (sounds != null)
            play(sounds);
    }

    public void UnLoad(SoundBundle bundle)
    {
        int index = (int)bundle;
        if (loaded[index] != null)
        {
            Destroy(loaded[index]);
            loaded[index] = null;
        }
    }

    public void PlaySound(AudioSource source, AudioClip clip)
    {
        source.clip = clip;
        source.Play();
    }

    public void PlaySound(AudioSource source, AudioClip clip, bool loop)
    {
        source.loop = loop;
        PlaySound(source, clip);
    }

    public void StopPlaying(AudioSource source)
    {
        source.Stop();
    }

    /// <summary>
    /// Plays on the first source that is not playing; when all are busy the clip is skipped.
    /// </summary>
    public void PlayOnFreeAudioSource(List<AudioSource> sources, AudioClip clip)
    {
        AudioSource free = sources.Find(s => !s.isPlaying);
        if (free != null)
            PlaySound(free, clip);
    }

    /// <summary>
    /// A random element other than the last one picked (when there is a choice); lastIndex -1 means
    /// none yet.
    /// </summary>
    public T GetRandomArrayElement<T>(List<T> list, ref int lastIndex)
    {
        bool skipLast = lastIndex >= 0 && lastIndex < list.Count && list.Count > 1;
        int index = UnityEngine.Random.Range(0, skipLast ? list.Count - 1 : list.Count);
        if (skipLast && index >= lastIndex)
            index++;

        lastIndex = index;
        return list[index];
    }

    public void SetBattleMixerGroupToSource(AudioSource source)
    {
        source.outputAudioMixerGroup = battleGroup;
    }

    public void SetMasterMixerGroupToSource(AudioSource source)
    {
        source.outputAudioMixerGroup = masterGroup;
    }

    /// <summary>
    /// The checker gets the paused flag and tells whether the source may play then.
    /// </summary>
    public void AddBattleAudioChecker(AudioSource source, Func<bool, bool> checker)
    {
        battleAudioCheckers[source] = checker;
    }

    /// <summary>
    /// A new battle: full battle volume, nothing held paused, checkers of destroyed sources dropped.
    /// </summary>
    public void ResetBattleSounds()
    {
        TweenUtils.KillAndNull(ref battleFade);
        BattleVolume = FullVolume;
        pausedSources.Clear();

        var dead = new List<AudioSource>();
        foreach (AudioSource source in battleAudioCheckers.Keys)
        {
            if (source == null)
                dead.Add(source);
        }
        foreach (AudioSource source in dead)
            battleAudioCheckers.Remove(source);
    }

    public void PauseBattleSounds()
    {
        foreach (KeyValuePair<AudioSource, Func<bool, bool>> pair in battleAudioCheckers)
        {
            if (pair.Key != null && pair.Key.isPlaying && !pair.Value(true))
            {
                pair.Key.Pause();
                pausedSources.Add(pair.Key);
            }
        }
    }

    public void ResumeBattleSounds()
    {
        foreach (AudioSource source in pausedSources)
        {
            Func<bool, bool> checker;
            if (source != null && battleAudioCheckers.TryGetValue(source, out checker) && checker(false))
                source.UnPause();
        }
        pausedSources.Clear();
    }

    /// <summary>
    /// Fades the battle group out, in real time, as the battle ends.
    /// </summary>
    public void FadeBattleSounds()
    {
        TweenUtils.KillAndNull(ref battleFade);
        battleFade = DOTween.To(() => BattleVolume, v => BattleVolume = v, MutedVolume, battleFadeDuration).SetUpdate(true);
    }

    /// <summary>
    /// Suspends all sound (e.g. while an ad plays) until every suspend is matched by a decrease.
    /// </summary>
    public void IncreaseSuspendSoundsCounter()
    {
        suspendSoundsCounter++;
        AudioListener.pause = true;
    }

    public void DecreaseSuspendSoundsCounter()
    {
        if (suspendSoundsCounter > 0)
            suspendSoundsCounter--;
        AudioListener.pause = suspendSoundsCounter > 0;
    }
}
