/*
 * Extends the common menu with an optional full-screen close button, whose clicks are passed on
 * through FullscreenCloseButtonClicked, and with a lock that blocks the back key and, when a
 * CanvasGroup is set, all input. CallAfter runs an action after a delay. Hide has no animation: it
 * deactivates the object and reports the hide as finished at once.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A menu window: closes on a tap outside it, can lock its input while it works, and hides at once.
/// </summary>
public class WindowMenu : CommonMenu
{
    [SerializeField] private Button fullscreenCloseButton;
    [SerializeField] private CanvasGroup canvasGroup;

    private readonly UnityEvent fullscreenCloseButtonClicked = new UnityEvent();

    public UnityEvent FullscreenCloseButtonClicked
    {
        get { return fullscreenCloseButtonClicked; }
    }

    public bool IsLocked { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        // Without the button, FullscreenCloseButtonClicked never fires.
        if (fullscreenCloseButton != null)
            fullscreenCloseButton.onClick.AddListener(fullscreenCloseButtonClicked.Invoke);
    }

    public override void Hide()
    {
        base.Hide();
        HideFade();
        gameObject.SetActive(false);
        // Raised after deactivation, so listeners see the window already hidden.
        RaiseHideFinished();
    }

    public override void OnBackKeyPressed()
    {
        if (!IsLocked)
            base.OnBackKeyPressed();
    }

    protected void Lock()
    {
        SetLocked(true);
    }

    protected void Unlock()
    {
        SetLocked(false);
    }

    protected void CallAfter(float seconds, Action action)
    {
        StartCoroutine(CoCallAfter(seconds, action));
    }

    private void SetLocked(bool locked)
    {
        IsLocked = locked;
        if (canvasGroup != null)
            canvasGroup.interactable = !locked;
    }

    private IEnumerator CoCallAfter(float seconds, Action action)
    {
        // The coroutine runs on this object, so deactivating it in Hide drops any pending call.
        yield return new WaitForSeconds(seconds);
        action();
    }
}
