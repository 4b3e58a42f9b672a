/*
 * Mirrors the event manager's waiting state: the start event shows a foreground fade and plays the
 * green clip, and the stop event hides it and returns to idle. Handlers are attached only while
 * the component is enabled, so signals sent while it is disabled are missed.
 */
using UnityEngine;
using UnityEngine.UI;

class WeeklyEventWaitingIndicatorController : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private RawImage fadeFg;

    private void OnEnable()
    {
        WeeklyEventManager.Instance.StartWaitingIndicator += Instance_StartWaitingIndicator;
        WeeklyEventManager.Instance.StopWaitingIndicator += Instance_StopWaitingIndicator;
    }

    void Instance_StopWaitingIndicator()
    {
        fadeFg.gameObject.SetActive(false);
        animator.Play(ClipData.HashIdle);
    }

    void Instance_StartWaitingIndicator()
    {
        fadeFg.gameObject.SetActive(true);
        animator.Play(ClipData.HashGreen);
    }

    private void OnDisable()
    {
        WeeklyEventManager.Instance.StartWaitingIndicator -= Instance_StartWaitingIndicator;
        WeeklyEventManager.Instance.StopWaitingIndicator -= Instance_StopWaitingIndicator;
    }
}
