using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of every menu that MenuManager shows: show and hide with a fade, and the closed and
/// hide-finished events.
/// </summary>
public class CommonMenu : MonoBehaviour
{
    public event Action MenuClosed = () => { };

    public event Action HideFinished = () => { };

    [SerializeField] private float showTime = 0.3f;

    public float ShowTime
    {
        get { return showTime; }
    }

    public virtual RawImage FadeImage
    {
        get { return null; }
    }

    protected virtual void Awake()
    {
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        ShowFade();
        StartCoroutine(CoShowCompleted());
    }

    public virtual void ShowCompleted()
    {
    }

    public virtual void Hide()
    {
        StopAllCoroutines();
    }

    public virtual void ShowFade()
    {
        if (FadeImage != null)
            FadeImage.gameObject.SetActive(true);
    }

    public virtual void HideFade()
    {
        if (FadeImage != null)
            FadeImage.gameObject.SetActive(false);
    }

    public virtual void OnBackKeyPressed()
    {
        RaiseMenuClosed();
    }

    /// <summary>
    /// How MenuManager brings this menu back after a menu presented over it closes.
    /// </summary>
    public virtual void SaveState(out Action<CommonMenu> initializer, out Action<CommonMenu> actionAfterPresent, out bool stopSavingState)
    {
        initializer = null;
        actionAfterPresent = null;
        stopSavingState = false;
    }

    public void RaiseMenuClosed()
    {
        MenuClosed();
    }

    public void RaiseHideFinished()
    {
        HideFinished();
    }

    private IEnumerator CoShowCompleted()
    {
        yield return new WaitForSecondsRealtime(ShowTime);
        ShowCompleted();
    }
}
