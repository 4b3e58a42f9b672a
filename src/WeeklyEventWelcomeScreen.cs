/*
 * Welcome window for the Xmas weekly event that fills its texts once in Awake and records every
 * showing in the event manager. OK and the fullscreen close both raise MenuClosed, while the
 * go-to-event button presents the event menu and hides all other menus.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeeklyEventWelcomeScreen : WindowMenu
{
    [SerializeField]
    private Button buttonOk;
    [SerializeField]
    private TextV2 buttonOkText;
    [SerializeField]
    private TextV2 title;
    [SerializeField]
    private TextV2 eventInfo;
    [SerializeField]
    private TextV2 text1;
    [SerializeField]
    private TextV2 text2;
    [SerializeField]
    private Button buttonGoToEvent;

    [SerializeField]
    private TextV2 buttonGoToEventText;

    protected override void Awake()
    {
        base.Awake();

        buttonOk.onClick.AddListener(RaiseMenuClosed);
        buttonOkText.text = LocalizationManager.Instance.Get("gui.btn.ok");
        title.text = LocalizationManager.Instance.Get("weeklyevent.menu.Xmas");
        eventInfo.text = LocalizationManager.Instance.Get("weeklyevent.menu.XmasInfo");
        text1.text = LocalizationManager.Instance.Get("weeklyevent.welcomeScreen.text1");
        text2.text = LocalizationManager.Instance.Get("weeklyevent.welcomeScreen.text2");
        buttonGoToEventText.text = LocalizationManager.Instance.Get("weeklyevent.welcomeScreen.goToEventButtonText");

        FullscreenCloseButtonClicked.AddListener(RaiseMenuClosed);

        buttonGoToEvent.onClick.AddListener(() =>
              {
                  MenuManager.Instance.Present<WeeklyEventMenu>(null, MenuManager.PresentMenuOptions.HideAllMenus);
              });
    }

    public override void Show()
    {
        base.Show();

        // Stores the date part of the NTP-based time, counts one more showing and stamps version 8
        // as the last presented version.
        WeeklyEventManager.Instance.LastScreenPresentationDate = ConfigAndDateLoader.Instance.NTPBasedDate.Date;
        WeeklyEventManager.Instance.PresentationsAmount++;
        WeeklyEventManager.Instance.LastScreenPresentationVersion = 8;

        // Only the Preparation state swaps OK and text1 for the go-to-event button and text2;
        // other states leave the layout as set in the scene.
        if (WeeklyEventManager.Instance.EventData.EventState == WeeklyEventData.EventStates.Preparation)
        {
            buttonOk.gameObject.SetActive(false);
            buttonGoToEvent.gameObject.SetActive(true);
            text1.gameObject.SetActive(false);
            text2.gameObject.SetActive(true);
        }      
    }
}
