/*
 * Fills the weekly event screen from WeeklyEventManager's event data each time it is shown,
 * requests the leaderboard, and keeps the countdown text current by listening to the data's timer.
 * The play button appears only while the event state is Active. Clicking it sets up a Campaign
 * battle with the event's mission and loads the Battle scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The weekly event's screen: its title, the time to the next state, the leaderboard, the Xmas
/// progress during Xmas and the button that starts an event battle. A place reward that waits is
/// shown over it.
/// </summary>
public class WeeklyEventMenu : WideMenu
{
    [SerializeField] private TextV2 titleText;
    [SerializeField] private TextV2 timerText;
    [SerializeField] private Button buttonPlay;
    [SerializeField] private WeeklyEventMenuXmasHead xmasHead;

    protected override void Awake()
    {
        base.Awake();
        buttonPlay.onClick.AddListener(OnPlayClicked);
    }

    public override void Show()
    {
        base.Show();

        WeeklyEventData data = WeeklyEventManager.Instance.EventData;
        titleText.text = LocalizationManager.Instance.Get("weeklyevent.menu." + data.EventType);
        buttonPlay.gameObject.SetActive(data.EventState == WeeklyEventData.EventStates.Active);
        // Hide and OnDestroy both remove this handler, so the timer stops writing to the text once
        // the menu is hidden or destroyed.
        data.TimerUpdated += OnTimerUpdated;
        WeeklyEventManager.Instance.RequestTop();
        xmasHead.gameObject.SetActive(WeeklyEventManager.Instance.ItsTimeToXmas());

        if (WeeklyEventManager.Instance.NeedShowRewardMenu)
        {
            MenuManager.Instance.Present<WeeklyEventRewardMenu>(m =>
                m.Init(WeeklyEventManager.Instance.CurrentPlayerTopPosition, WeeklyEventManager.Instance.GlobalKills));
        }
    }

    public override void Hide()
    {
        base.Hide();
        WeeklyEventManager.Instance.EventData.TimerUpdated -= OnTimerUpdated;
    }

    private void OnDestroy()
    {
        WeeklyEventManager.Instance.EventData.TimerUpdated -= OnTimerUpdated;
    }

    private void OnTimerUpdated(TimeSpan timeLeft)
    {
        timerText.text = TimeUtils.GetFormatTimerTextHMS(timeLeft);
    }

    private void OnPlayClicked()
    {
        // An event battle runs in Campaign mode, with the mission taken from the event data's
        // MissionID.
        GameController.Settings.Mode = GameController.Mode.Campaign;
        GameController.Settings.Mission = MissionsStorage.Instance.GetMission(WeeklyEventManager.Instance.EventData.MissionID);
        SceneSwitcher.Instance.LoadScene("Battle", null, true);
    }
}
