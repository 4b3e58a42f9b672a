/*
 * Tracks a repeating event cycle measured from a fixed reference time and the NTP-based date that
 * ConfigAndDateLoader supplies. The constructor reads attempt settings and subscribes to the
 * loader. OnDateLoaded builds cumulative phase offsets, and SetEventState places the current time
 * inside a cycle: it picks the state, the mission id and the next switch time, then derives
 * notification and button-hide times from them. OnNTPDateChanged raises the timer events on each
 * tick and recomputes the state once the switch time has passed. Phase lengths vary with
 * WeeklyEventManager's Halloween and Xmas checks. Dispose removes the loader subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeeklyEventData : IDisposable
{
    #region params

    /// <summary>
    /// Each duration has a production value and a much shorter non-production one. For example, the
    /// default active phase is 3 days 6 hours in production and 1 hour 45 minutes otherwise.
    /// </summary>
    private TimeSpan defaultActiveStateDuration =
        Game.IsProduction ? new TimeSpan(3, 6, 0, 0) : new TimeSpan(1, 45, 0);

    private TimeSpan halloweenActiveStateDuration =
        Game.IsProduction ? new TimeSpan(5, 6, 0, 0) : new TimeSpan(1, 45, 0);

    private TimeSpan xmasActiveStateDuration =
        Game.IsProduction ? new TimeSpan(10, 6, 0, 0) : new TimeSpan(1, 45, 0);

    private TimeSpan defaultRewardWaitingStateDuration =
        Game.IsProduction ? new TimeSpan(1, 30, 0) : new TimeSpan(0, 1, 0);

    private TimeSpan defaultInactiveStateDuration =
        Game.IsProduction ? new TimeSpan(2, 16, 30, 0) : new TimeSpan(0, 4, 0);

    private TimeSpan halloweenInactiveStateDuration =
        Game.IsProduction ? new TimeSpan(16, 30, 0) : new TimeSpan(0, 4, 0);

    private TimeSpan defaultPreparationStateDuration =
        Game.IsProduction ? new TimeSpan(1, 0, 0, 0) : new TimeSpan(0, 10, 0);

    #endregion

    #region events

    /// <summary>
    /// Empty delegates let every event be raised without a null check, even when nothing has
    /// subscribed.
    /// </summary>
    public event Action Initialized = () => { };
    public event Action<EventStates> EventStateChanged = (a) => { };
    public event Action<TimeSpan> TimerUpdated = (a) => { };
    public event Action<TimeSpan> TimerToNextEvent = (a) => { };
    public event Action<bool> EventVisibleStateChanged = (a) => { };

    #endregion

    #region props

    /// <summary>
    /// The three keys are required, and the FreeAttempts key feeds FreeAttemptsPerDay. State,
    /// mission id and notification times stay unset until the loader raises Loaded.
    /// </summary>
    public WeeklyEventData(Dictionary<string, object> dict)
    {
        KillsToComplete = Convert.ToInt32(dict["KillsToComplete"]);
        StartCost = Convert.ToInt32(dict["StartCost"]);
        FreeAttemptsPerDay = Convert.ToInt32(dict["FreeAttempts"]);

        StartingTimePoint = new DateTime(2017, 6, 23, 1, 0, 0);
        XmasStartingTimePoint = new DateTime(2017, 12, 22, 1, 0, 0);
        ConfigAndDateLoader.Instance.Loaded += OnDateLoaded;
        ConfigAndDateLoader.Instance.NTPDateChanged += OnNTPDateChanged;
    }

    /// <summary>
    /// The Halloween check wins over the Xmas check, and only then does MissionID decide. Any other
    /// id throws, including the initial 0 left when SetEventState has only taken its
    /// before-reference path.
    /// </summary>
    public WeeklyEventManager.EventTypes EventType
    {
        get
        {
            if (WeeklyEventManager.Instance.ItsTimeToHalloween())
            {
                return WeeklyEventManager.EventTypes.Halloween;
            }
            if (WeeklyEventManager.Instance.ItsTimeToXmas())
            {
                return WeeklyEventManager.EventTypes.Xmas;
            }

            switch (MissionID)
            {
                case 190:
                    return WeeklyEventManager.EventTypes.CornFarm;

                case 191:
                    return WeeklyEventManager.EventTypes.WallMart;

                default:
                    throw new Exception();
            }
        }
    }

    public int MissionID { get; private set; }

    /// <summary>
    /// While the Xmas check is true, this returns a fixed id; otherwise it returns the cycle index
    /// computed in SetEventState.
    /// </summary>
    public int CurrentEventId
    {
        get
        {
            if (WeeklyEventManager.Instance.ItsTimeToXmas()) return 27;
            return currentCycle;
        }
    }

    public int KillsToComplete { get; private set; }

    public int StartCost { get; private set; }

    public int FreeAttemptsPerDay { get; private set; }

    /// <summary>
    /// DateTime.MaxValue marks the hide time as unset, so the button counts as visible only while a
    /// real hide time is still ahead of the NTP date.
    /// </summary>
    public bool EventButtonVisible
    {
        get { return TimeToHideButton < DateTime.MaxValue && TimeToHideButton > ConfigAndDateLoader.Instance.NTPBasedDate; }
    }

    /// <summary>
    /// Unlike EventType, unknown mission ids give an empty name instead of an exception.
    /// </summary>
    public string EventName
    {
        get
        {
            switch (MissionID)
            {
                case 190:
                    return "cornFarm";

                case 191:
                    return "wallMart";

                default:
                    return string.Empty;
            }
        }
    }

    #region internal

    private DateTime StartingTimePoint { get; set; }

    private DateTime XmasStartingTimePoint { get; set; }

    #endregion

    #region state timeline

    /// <summary>
    /// Halloween is checked before Xmas, matching EventType.
    /// </summary>
    public TimeSpan ActiveStateDuration
    {
        get
        {
            if (WeeklyEventManager.Instance.ItsTimeToHalloween())
            {
                return halloweenActiveStateDuration;
            }
            if (WeeklyEventManager.Instance.ItsTimeToXmas())
            {
                return xmasActiveStateDuration;
            }

            return defaultActiveStateDuration;
        }
    }

    public TimeSpan RewardWaitingStateDuration
    {
        get { return defaultRewardWaitingStateDuration; }
    }

    /// <summary>
    /// Only Halloween changes the inactive length; Xmas keeps the default.
    /// </summary>
    public TimeSpan InactiveStateDuration
    {
        get { return WeeklyEventManager.Instance.ItsTimeToHalloween() ? halloweenInactiveStateDuration : defaultInactiveStateDuration; }
    }

    public TimeSpan PreparationStateDuration
    {
        get { return defaultPreparationStateDuration; }
    }

    #endregion

    #region stuff

    /// <summary>
    /// These are offsets from a cycle's start at which each phase ends, in the order active, reward
    /// waiting, inactive, preparation. A full cycle ends where the next active phase starts.
    /// </summary>
    private TimeSpan rewardWaitingAfter;
    private TimeSpan finishAfter;
    private TimeSpan preparationAfter;
    private TimeSpan startAfter;
    private TimeSpan fullCycleDuration;

    private EventStates eventState;

    public EventStates EventState
    {
        get { return eventState; }
        // Every assignment raises EventStateChanged, even when the value is unchanged, and
        // SetEventState assigns on every recompute.
        set
        {
            eventState = value;
            EventStateChanged(eventState);
        }
    }

    private DateTime nextEventStateChangedDateTime;
    private int currentCycle;

    #endregion

    #endregion

    #region soon to be completed notification

    public DateTime TimeToSoonToBeCompletedNotification { get; private set; }
    public DateTime TimeToEventStartedNotification { get; private set; }
    public DateTime TimeToGetRewardNotification { get; private set; }
    public DateTime TimeToHideButton { get; private set; }

    #endregion

    private void OnDateLoaded()
    {
        // The offsets are computed only here, from the durations in effect at load time. In
        // production, the default cycle is 3d6h + 1h30m + 2d16h30m + 1d = 7 days, and the
        // Halloween cycle is also 7 days. Xmas with the default inactive phase gives 14 days.
        // Outside production the default cycle totals 2 hours.
        rewardWaitingAfter = ActiveStateDuration;
        finishAfter = rewardWaitingAfter + RewardWaitingStateDuration;
        preparationAfter = finishAfter + InactiveStateDuration;
        startAfter = preparationAfter + PreparationStateDuration;
        fullCycleDuration = startAfter;

        // The state must be computed before Initialized fires, so listeners see a valid state and
        // next switch time.
        SetEventState();
        Debug.LogFormat("{0}. Event state changed from WeeklyEvent.OnDateLoaded(). Current state: {1}. Next state change dateTime: {2}", GetType(), EventState, nextEventStateChangedDateTime);
        Initialized();
    }

    private void OnNTPDateChanged(DateTime currentDateTime)
    {
        // The difference can be zero or negative on the tick that crosses a switch, and listeners
        // receive it before the recompute.
        TimeSpan diff = nextEventStateChangedDateTime - currentDateTime;

        TimerUpdated(diff);
        TimerToNextEvent(TimeToEventStartedNotification - currentDateTime);
        // Recomputing places the time in the next phase. Only entry into Active shows the button
        // here.
        if (diff.TotalSeconds <= 0)
        {
            SetEventState();
            if (EventState == EventStates.Active)
            {
                EventVisibleStateChanged(true);
            }

            Debug.LogFormat("{0}. Event state changed from WeeklyEvent.OnNTPDateChanged(). Current state: {1}. Next state change dateTime: {2}", GetType(), EventState, nextEventStateChangedDateTime);
        }

        // Once the hide time passes, it is reset to MaxValue so this branch fires once. The hide
        // event is held back while WeeklyEventManager still needs to show the reward menu.
        if ((TimeToHideButton - currentDateTime).TotalSeconds <= 0)
        {
            TimeToHideButton = DateTime.MaxValue;
            if (!WeeklyEventManager.Instance.NeedShowRewardMenu)
            {
                EventVisibleStateChanged(false);
            }
        }
    }

    /// <summary>
    /// Hides only when the stored hide time is at or before the current NTP date. A MaxValue hide
    /// time never hides.
    /// </summary>
    public void TryHideButton()
    {
        if ((TimeToHideButton - ConfigAndDateLoader.Instance.NTPBasedDate).TotalSeconds <= 0)
        {
            EventVisibleStateChanged(false);
        }
    }

    /// <summary>
    /// Xmas cycles are measured from their own reference time; all others use StartingTimePoint.
    /// </summary>
    private void SetEventState()
    {
        TimeSpan span;
        if (WeeklyEventManager.Instance.ItsTimeToXmas())
        {
            span = ConfigAndDateLoader.Instance.NTPBasedDate - XmasStartingTimePoint;
        }
        else
        {
            span = ConfigAndDateLoader.Instance.NTPBasedDate - StartingTimePoint;
        }

        // Before the reference time, the state is Preparation until that moment. On this path the
        // cycle, mission id and notification times are not updated.
        if (span.TotalSeconds < 0)
        {
            EventState = EventStates.Preparation;
            nextEventStateChangedDateTime = ConfigAndDateLoader.Instance.NTPBasedDate.Add(span.Negate());

            return;
        }
        
        // Worked example outside production: the full cycle is 2h, so a span of 5h gives cycle 2.
        // That is even, so the mission is 190. The offset into the cycle is 1h, below the 1h45m
        // active offset, so the state is Active and the next switch is 45 minutes away.
        currentCycle = Mathf.FloorToInt((float) (span.TotalSeconds / fullCycleDuration.TotalSeconds));

        // Consecutive cycles alternate between the two missions.
        MissionID = currentCycle % 2 == 0 ? 190 : 191;

        TimeSpan durationAfterStart = TimeSpan.FromSeconds(span.TotalSeconds - fullCycleDuration.TotalSeconds * currentCycle);
        if (durationAfterStart < rewardWaitingAfter)
        {
            EventState = EventStates.Active;
            nextEventStateChangedDateTime = ConfigAndDateLoader.Instance.NTPBasedDate.Add(rewardWaitingAfter - durationAfterStart);
        }
        else if (durationAfterStart < finishAfter)
        {
            EventState = EventStates.RewardWaiting;
            nextEventStateChangedDateTime = ConfigAndDateLoader.Instance.NTPBasedDate.Add(finishAfter - durationAfterStart);
        }
        else if (durationAfterStart < preparationAfter)
        {
            EventState = EventStates.Inactive;
            nextEventStateChangedDateTime = ConfigAndDateLoader.Instance.NTPBasedDate.Add(preparationAfter - durationAfterStart);
        }
        else
        {
            EventState = EventStates.Preparation;
            nextEventStateChangedDateTime = ConfigAndDateLoader.Instance.NTPBasedDate.Add(startAfter - durationAfterStart);
        }

        // These setters read EventState and nextEventStateChangedDateTime, so they must run after
        // both are assigned above.
        SetTimeToBeCompletedNotification();
        SetTimeToEventStartedNotification();
        SetTimeToGetRewardNotification();
        SetTimeToHideButton();
    }

    private void SetTimeToBeCompletedNotification()
    {
        // The target is the end of an active phase minus the configured lead time. In Preparation,
        // the next switch is the active start, so the active duration is added. In Active, a time
        // already past becomes MaxValue. Other states get no notification.
        TimeToSoonToBeCompletedNotification = nextEventStateChangedDateTime.Add(WebConfigParams.Instance.WeeklyEventSoonToBeCompleted.Negate());
        switch (EventState)
        {
            case EventStates.Preparation:
                TimeToSoonToBeCompletedNotification += ActiveStateDuration;
                break;

            case EventStates.Active:
                if (TimeToSoonToBeCompletedNotification <= ConfigAndDateLoader.Instance.NTPBasedDate)
                {
                    TimeToSoonToBeCompletedNotification = DateTime.MaxValue;
                }
                
                break;

            case EventStates.Inactive:
            case EventStates.RewardWaiting:
                TimeToSoonToBeCompletedNotification = DateTime.MaxValue;
                break;
        }
    }

    private void SetTimeToEventStartedNotification()
    {
        // This resolves to the start of the next active phase. Each case adds the lengths of the
        // phases that follow the current one's end, and Preparation needs nothing added because
        // its next switch already is that start.
        TimeToEventStartedNotification = nextEventStateChangedDateTime;
        switch (EventState)
        {
            case EventStates.Preparation:
                break;

            case EventStates.Active:
                TimeToEventStartedNotification += RewardWaitingStateDuration + InactiveStateDuration + PreparationStateDuration;
                break;
            case EventStates.RewardWaiting:
                TimeToEventStartedNotification += InactiveStateDuration + PreparationStateDuration;

                break;
            case EventStates.Inactive:
                TimeToEventStartedNotification += PreparationStateDuration;
                break;
        }
    }

    private void SetTimeToGetRewardNotification()
    {
        // Every case resolves to the end of a reward-waiting phase: the current one when in Active
        // or RewardWaiting, otherwise the next cycle's.
        TimeToGetRewardNotification = nextEventStateChangedDateTime;
        switch (EventState)
        {
            case EventStates.Preparation:
                TimeToGetRewardNotification += ActiveStateDuration + RewardWaitingStateDuration;
                break;
            case EventStates.Active:
                TimeToGetRewardNotification += RewardWaitingStateDuration;
                break;
            case EventStates.RewardWaiting:
                break;
            case EventStates.Inactive:
                TimeToGetRewardNotification += PreparationStateDuration + ActiveStateDuration + RewardWaitingStateDuration;
                break;
        }
    }

    private void SetTimeToHideButton()
    {
        // The hide time is one minute after a reward-waiting phase ends. In Inactive, subtracting
        // the inactive length steps back from its end to that phase's end, so the time is usually
        // already past. Preparation never schedules a hide.
        TimeToHideButton = nextEventStateChangedDateTime;
        switch (EventState)
        {
            case EventStates.Preparation:
                TimeToHideButton = DateTime.MaxValue;
                break;
            case EventStates.Active:
                TimeToHideButton += RewardWaitingStateDuration + TimeSpan.FromMinutes(1);
                break;
            case EventStates.RewardWaiting:
                TimeToHideButton += TimeSpan.FromMinutes(1);
                break;
            case EventStates.Inactive:
                TimeToHideButton -= InactiveStateDuration;
                TimeToHideButton += TimeSpan.FromMinutes(1);
                break;
        }
    }

    /// <summary>
    /// Until this runs, the loader's events keep references to this object and keep calling its
    /// handlers.
    /// </summary>
    public void Dispose()
    {
        ConfigAndDateLoader.Instance.Loaded -= OnDateLoaded;
        ConfigAndDateLoader.Instance.NTPDateChanged -= OnNTPDateChanged;
    }

    #region types

    /// <summary>
    /// The cycle runs Active, RewardWaiting, Inactive, Preparation, which is not the declaration
    /// order, so the numeric values say nothing about sequence.
    /// </summary>
    public enum EventStates
    {
        Active,
        Inactive,
        RewardWaiting,
        Preparation
    }

    #endregion
}
