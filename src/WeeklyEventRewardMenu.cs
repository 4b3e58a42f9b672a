/*
 * Full-screen menu presenting the end-of-event reward for the player's leaderboard position. Init
 * must run before Show, because Show and the OK handler both use the reward it looks up. Show
 * fills the reward panel, hides the decorative elements and reveals them in a timed coroutine,
 * with OK appearing last. OK gives the reward, animates it, tells the event manager it was claimed
 * and closes the menu. Hide fades the content out and only then deactivates the object and reports
 * the hide finished.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Analytics;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WeeklyEventRewardMenu : CommonMenu
{
    [SerializeField]
    private PrefabInstance rewardPanelInstance;

    [SerializeField]
    private Button buttonOk;
    [SerializeField]
    private TextV2 killedZombiesText;
    [SerializeField]
    private TextV2 eventCompletedText;
    [SerializeField]
    private TextV2 congratulationsText;
    [SerializeField]
    private TextV2 yourRewardText;
    [SerializeField]
    private TextV2 buttonOkText;

    [SerializeField]
    private CanvasGroup fade;
    [SerializeField]
    private Image star;
    [SerializeField]
    private RectTransform divIcon;
    [SerializeField]
    private RectTransform divPanel;
    [SerializeField]
    private CanvasGroup mainContent;
    [SerializeField]
    private RectTransform rewardPanelPlace;

    private QuestReward rewardForEvent;
    private RewardPanel rewardPanel;

    protected override void Awake()
    {
        base.Awake();

        buttonOk.onClick.AddListener(OnButtonOkClicked);
        rewardPanel = rewardPanelInstance.GetInstance<RewardPanel>();

        eventCompletedText.text = LocalizationManager.Instance.Get("weeklyevent.RewardMenu.eventCompleted");
        congratulationsText.text = LocalizationManager.Instance.Get("gui.menu.gainrank.congratulations");
        yourRewardText.text = string.Format("{0}:", LocalizationManager.Instance.Get("weeklyevent.RewardMenu.yourReward"));
        buttonOkText.text = LocalizationManager.Instance.Get("gui.btn.ok");
    }

    private void OnButtonOkClicked()
    {
        // Gives first, then animates and reports the claim; RaiseMenuClosed comes last, after the
        // manager has been told.
        rewardForEvent.Give();
        rewardPanel.AnimateFlyingReward(rewardForEvent, null, false);
        WeeklyEventManager.Instance.WeeklyEventRewardClaimed();
        WeeklyEventManager.Instance.EventData.TryHideButton();
        RaiseMenuClosed(); 
    }

    public override void Show()
    {
        base.Show();

        rewardPanel.Set(rewardForEvent, true, false);
        // Resets every revealed element, so each showing replays the reveal from an empty screen.
        HideElements();
        StartCoroutine(CoAnimations());
    }

    public void Init(int position, int globalKills)
    {
        // position goes straight to GetReward; globalKills only feeds the localized text, with
        // group separators.
        rewardForEvent = WeeklyEventManager.EventRewards.GetReward(position);
        killedZombiesText.text = string.Format(LocalizationManager.Instance.Get("weeklyevent.RewardMenu.weKilledZombiesText"), NumberUtils.GetGroupSeparatedNumber(globalKills));
    }

    public override void Hide()
    {
        base.Hide();

        // The high-fps request is released in OnKill, which DOTween runs when the fade completes
        // as well as when it is killed early.
        FpsManager.Instance.PushHighFps(GetType().Name + "_Hide");
        // Alpha is reset to 1 so the fade always runs its full ShowTime from opaque.
        mainContent.alpha = 1f;
        mainContent.DOFade(0, ShowTime).OnComplete(() =>
        {
            gameObject.SetActive(false);
            RaiseHideFinished();
        }).OnKill(() => FpsManager.Instance.PopFps(GetType().Name + "_Hide"));
        fade.DOFade(0, 0.1f);
    }

    private void HideElements()
    {
        star.gameObject.SetActive(false);
        fade.alpha = 0f;
        divIcon.gameObject.SetActive(false);
        killedZombiesText.gameObject.SetActive(false);
        eventCompletedText.gameObject.SetActive(false);
        congratulationsText.gameObject.SetActive(false);
        divPanel.gameObject.SetActive(false);
        buttonOk.gameObject.SetActive(false);
    }

    IEnumerator CoAnimations()
    {
        // Timeline: backdrop to 0.7 over 0.1 s, star appears at 0.1 s shrinking from 2x to 0.5x
        // and settling at 1x, divider icon at 0.3 s, texts at 0.8 s, reward divider at 1.3 s and
        // OK at 1.8 s, so the reward cannot be claimed earlier.
        fade.DOFade(0.7f, 0.1f);
        yield return new WaitForSeconds(0.1f);
        star.gameObject.SetActive(true);
        star.rectTransform.localScale = new Vector3(2f, 2f, 1f);
        var sender1 = GetType().Name + "_EventStarShow";
        // Each scale tween has its own fps key, so the two requests are released independently.
        FpsManager.Instance.PushHighFps(sender1);
        star.rectTransform.DOScale(new Vector3(0.5f, 0.5f, 1f), 0.1f).OnKill(()=>FpsManager.Instance.PopFps(sender1));
        yield return new WaitForSeconds(0.1f);
        var sender2 = GetType().Name + "_EventStarNormalizeScale";
        FpsManager.Instance.PushHighFps(sender2);
        star.rectTransform.DOScale(new Vector3(1f, 1f, 1f), 0.1f).OnKill(()=>FpsManager.Instance.PopFps(sender2));
        yield return new WaitForSeconds(0.1f);
        divIcon.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        killedZombiesText.gameObject.SetActive(true);
        eventCompletedText.gameObject.SetActive(true);
        congratulationsText.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        divPanel.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        buttonOk.gameObject.SetActive(true);
    }
}
