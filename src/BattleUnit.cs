using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The body of a unit: its sprite under a flippable container, its animator, its sound source.
/// It plays the unit's clips by id and passes each animation event of the playing clip to the
/// callback given for that clip.
/// </summary>
public class BattleUnit : MonoBehaviour
{
    [SerializeField] private Transform spriteContainer;
    [SerializeField] private Animator animator;

    private readonly HashSet<int> clips = new HashSet<int>();
    private readonly Dictionary<int, Action> eventDelegates = new Dictionary<int, Action>();
    private readonly HashSet<FearAndRageAnimation.AnimationType> moraleIndications = new HashSet<FearAndRageAnimation.AnimationType>();

    private int currentClip;
    private bool clipChanged;
    private MoveSpeed trackedSpeed;
    private BattleUnitButton unitButton;

    public CreatureTemplate.CreatureType CreatureType { get; private set; }

    public Animator Animator
    {
        get { return animator; }
    }

    public SpriteRenderer AnimatorSprite
    {
        get { return animator.GetComponent<SpriteRenderer>(); }
    }

    public Transform SpriteContainer
    {
        get { return spriteContainer; }
    }

    public AudioSource AudioSource { get; private set; }

    public ColorController ColorController { get; private set; }

    public Vector3 SpriteScale
    {
        get { return spriteContainer.localScale; }
        set { spriteContainer.localScale = value; }
    }

    /// <summary>
    /// Whether the clip has played once to its end (a looping one goes on); a missing clip ends at once.
    /// </summary>
    public bool IsClipEnded
    {
        get { return !clips.Contains(currentClip) || animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f; }
    }

    public bool ShieldEffects { get; private set; }

    public bool IsMoraleIndicated(FearAndRageAnimation.AnimationType type)
    {
        return moraleIndications.Contains(type);
    }

    private void Awake()
    {
        AudioSource = GetComponent<AudioSource>();
        ColorController = new ColorController(AnimatorSprite);
        animator.GetComponent<AnimationEventHandler>().AnimationEvent = OnClipEvent;
    }

    /// <summary>
    /// Takes the looks and clips of the creature type from its unit data.
    /// </summary>
    public void Init(CreatureTemplate.CreatureType type, Color color)
    {
        CreatureType = type;
        UnitDataScriptableObject data = GameController.Instance.AssetBundleLoaderUnitData.LoadBundle(type);
        animator.runtimeAnimatorController = data.Animator;
        clips.Clear();
        foreach (AnimationClip clip in data.Animator.animationClips)
        {
            clips.Add(Animator.StringToHash(clip.name));
        }
        ColorController.SetColor(color);
    }

    /// <summary>
    /// The clip id when the unit has that clip, else 0.
    /// </summary>
    public int GetClip(int hash)
    {
        return clips.Contains(hash) ? hash : 0;
    }

    public int GetClip(string clipName)
    {
        return GetClip(Animator.StringToHash(clipName));
    }

    /// <summary>
    /// Starts the clip from its beginning; onEvent, when given, is kept for the clip's events until
    /// ClearEventDelegate. A missing clip ends at once.
    /// </summary>
    public void PlayClip(int clip, Action onEvent = null)
    {
        if (onEvent != null)
        {
            eventDelegates[clip] = onEvent;
        }
        clipChanged = clipChanged || clip != currentClip;
        currentClip = clip;
        if (clips.Contains(clip))
        {
            animator.Play(clip, 0, 0f);
        }
    }

    public void PlayClipIfNotPlaying(int clip)
    {
        if (!IsPlayingClip(clip))
        {
            PlayClip(clip);
        }
    }

    public bool IsPlayingClip(int clip)
    {
        return currentClip == clip;
    }

    public void ClearEventDelegate(int clip)
    {
        eventDelegates.Remove(clip);
    }

    /// <summary>
    /// The move clips play at the pace of the unit's current speed against its default one.
    /// </summary>
    public void TrackSpeed(MoveSpeed speed)
    {
        trackedSpeed = speed;
    }

    public void SetShieldEffects(bool enable)
    {
        ShieldEffects = enable;
    }

    public void StartMoraleIndication(FearAndRageAnimation.AnimationType type)
    {
        moraleIndications.Add(type);
    }

    public void StopMoraleIndication(FearAndRageAnimation.AnimationType type)
    {
        moraleIndications.Remove(type);
    }

    /// <summary>
    /// The unit's button, made on first use, at offset above the unit.
    /// </summary>
    public BattleUnitButton GetBattleUnitButtonInstance(Vector3 offset)
    {
        if (unitButton == null)
        {
            var go = new GameObject("BattleUnitButton");
            go.transform.SetParent(transform, false);
            go.transform.localPosition = offset;
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            unitButton = go.AddComponent<BattleUnitButton>();
        }
        return unitButton;
    }

    /// <summary>
    /// Reports a change of clip to the behaviour at the next step, and keeps the move clips at the
    /// unit's pace.
    /// </summary>
    private void FixedUpdate()
    {
        if (clipChanged)
        {
            clipChanged = false;
            var owner = GetComponent<CommonUnitBehaviour>();
            if (owner != null)
            {
                owner.ClipChangingCallback(currentClip);
            }
        }

        float pace = 1f;
        if (trackedSpeed != null && trackedSpeed.DefaultSpeed > 0f && (currentClip == ClipData.HashMove || currentClip == ClipData.HashMove2))
        {
            pace = trackedSpeed.Current / trackedSpeed.DefaultSpeed;
        }
        animator.speed = pace;
    }

    private void OnClipEvent()
    {
        Action onEvent;
        if (eventDelegates.TryGetValue(currentClip, out onEvent))
        {
            onEvent();
        }
    }
}
