/*
 * Debug panel for a simulated local clock kept in the local save. Buttons shift
 * DebugLocalTimeOffset by an hour or a minute, and DebugTimeZoneOffset by an hour. Refresh shows
 * the NTP date plus the local offset, then that time plus the zone offset. It runs after every
 * change and once a second from a coroutine. The activate button flips the saved flag: turning it
 * on calls TimeManager.ActivateDebug, and turning it off quits the application.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;


public class DebugMenuLocalTime : MonoBehaviour
{
    [SerializeField] private TextV2 labelActive;
    [SerializeField] private TextV2 labelTimeNtp;
    [SerializeField] private TextV2 labelTimeLocal;
    [SerializeField] private TextV2 labelOffset;

    [SerializeField] private Button addHour;
    [SerializeField] private Button removeHour;

    [SerializeField] private Button addOffset;
    [SerializeField] private Button removeOffset;

    [SerializeField] private Button buttonActivate;
    [SerializeField] private Button addMin;
    [SerializeField] private Button removeMin;

    private void Awake()
    {
        addHour.onClick.AddListener(OnHourAdd);
        removeHour.onClick.AddListener(OnHourRemove);

        addOffset.onClick.AddListener(OnAddOffset);
        removeOffset.onClick.AddListener(OnRemoveOffset);
        buttonActivate.onClick.AddListener(OnActivateClick);
        addMin.onClick.AddListener(OnAddMinClick);
        removeMin.onClick.AddListener(OnRemoveMinClick);

        Refresh();

        // The loop never ends on its own. It stops when Unity stops the object's coroutines, for
        // example on deactivation.
        StartCoroutine(CoRefresh());
    }

    System.Collections.IEnumerator CoRefresh()
    {
        while (true)
        {
            // Uses real time so the display keeps ticking even when Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(1.0f); 
            
            Refresh();
        }
    }

    private void OnActivateClick()
    {
        // The flag is flipped and shown before it is acted on.
        Settings.Instance.LocalSave.DebugLocalTimeActive = !Settings.Instance.LocalSave.DebugLocalTimeActive;
        Refresh();

        if(Settings.Instance.LocalSave.DebugLocalTimeActive)
        {
            TimeManager.ActivateDebug();
        }
        else
        {
            // Turning debug time off is not undone in place; the application quits instead.
            Application.Quit();
        }
    }

    private void OnRemoveOffset()
    {
        // The zone offset only affects the LOC line, while the hour and minute buttons shift both
        // lines.
        Settings.Instance.LocalSave.DebugTimeZoneOffset -= System.TimeSpan.FromHours(1);
        Refresh();
    }

    private void OnAddOffset()
    {
        Settings.Instance.LocalSave.DebugTimeZoneOffset += System.TimeSpan.FromHours(1);
        Refresh();
    }
    private void OnHourRemove()
    {
        Settings.Instance.LocalSave.DebugLocalTimeOffset -= System.TimeSpan.FromHours(1);
        Refresh();
    }

    private void OnHourAdd()
    {
        Settings.Instance.LocalSave.DebugLocalTimeOffset += System.TimeSpan.FromHours(1);
        Refresh();
    }

    private void OnRemoveMinClick()
    {
        Settings.Instance.LocalSave.DebugLocalTimeOffset -= System.TimeSpan.FromMinutes(1);
        Refresh();
    }

    private void OnAddMinClick()
    {
        Settings.Instance.LocalSave.DebugLocalTimeOffset += System.TimeSpan.FromMinutes(1);
        Refresh();
    }

    private void Refresh()
    {
        labelActive.text = Settings.Instance.LocalSave.DebugLocalTimeActive ? "ENABLED" : "DISABLED";

        // The debug offset is already part of the NTP line. For example, NTP 10:00 with a +1 h 5
        // min offset shows 11:05, and a zone offset of +3 h makes LOC 14:05.
        System.DateTime ntpBased = ConfigAndDateLoader.Instance.NTPBasedDate + Settings.Instance.LocalSave.DebugLocalTimeOffset;
        labelTimeNtp.text = "NTP: " + ntpBased.ToString("dd_MMM HH_mm_ss");
        labelTimeLocal.text = "LOC: " + (ntpBased+ Settings.Instance.LocalSave.DebugTimeZoneOffset).ToString("dd_MMM HH_mm_ss");

        // One decimal in the invariant culture, so +3 h shows "3.0" and -2 h shows "-2.0" whatever
        // the device locale.
        labelOffset.text = Settings.Instance.LocalSave.DebugTimeZoneOffset.TotalHours.ToString("F1", CultureInfo.InvariantCulture);
    }
}
