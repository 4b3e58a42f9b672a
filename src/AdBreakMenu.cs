using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The break between a won battle and the map: announces the ad, shows it, and closes when it has
/// finished.
/// </summary>
public class AdBreakMenu : MonoBehaviour
{
    public event Action MenuClosed = () => { };

    [SerializeField] private TextV2 messageText;
    [SerializeField] private float announceTime = 1f;

    public void ShowMenu()
    {
        messageText.text = LocalizationManager.Instance.Get("gui.menu.adBreak.message");
        AdBreakManager.Instance.AdFinished += OnAdFinished;
        StartCoroutine(CoShowAd());
    }

    private IEnumerator CoShowAd()
    {
        yield return new WaitForSecondsRealtime(announceTime);
        AdBreakManager.Instance.ShowAd();
    }

    private void OnAdFinished()
    {
        AdBreakManager.Instance.AdFinished -= OnAdFinished;
        MenuClosed();
    }

    private void OnDestroy()
    {
        AdBreakManager.Instance.AdFinished -= OnAdFinished;
    }
}
