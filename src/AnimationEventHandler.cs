using System;
using UnityEngine;

/// <summary>
/// Passes the animation events of the clips on its object to whoever set AnimationEvent.
/// </summary>
public class AnimationEventHandler : MonoBehaviour
{
    public Action AnimationEvent { get; set; } = () => { };

    /// <summary>
    /// The function the clips' animation events name.
    /// </summary>
    public void OnAnimationEvent()
    {
        AnimationEvent();
    }
}
