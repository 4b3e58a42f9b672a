/*
 * Drives the Xmas event header: a progress bar toward the next personal reward threshold, a
 * counter of collected points and an endlessly sliding stripe. On enable, the remembered total
 * picks the current stage. A coroutine then counts up one point at a time to the server total,
 * moving the bar, saving each point as remembered and paying a stage's reward when its threshold
 * is reached. Stage bounds (currentStage, currentMin, currentMax) are shared between the enable
 * pass and the per-point refresh, which moves them forward as stages complete.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

public class WeeklyEventMenuXmasHead : MonoBehaviour
{
    [SerializeField]
    private TextV2 titleText;
    [SerializeField]
    private TextV2 personalGoalText;
    [SerializeField]
    private RectTransform barFiller;
    [SerializeField]
    private Image diagonalLines;
    [SerializeField]
    private TextV2 boxCounter;
    [SerializeField]
    private Image icon;

    /// <summary>
    /// Position in the Xmas reward list, read with ElementAt; that entry's key is the point
    /// threshold the bar is heading for.
    /// </summary>
    private int currentStage;
    /// <summary>
    /// Bar bounds for the current stage: the previous threshold (0 on the first stage) and the
    /// current one.
    /// </summary>
    private int currentMin;
    private int currentMax;
    private TweenerCore<float, float, FloatOptions> barTweener;

    private void Awake()
    {
        // currentStage is still 0 here, so the goal text starts at the first threshold; OnEnable
        // rewrites it once the total is known.
        titleText.text = LocalizationManager.Instance.Get("weeklyevent.menu.Xmas");
        personalGoalText.text = string.Format("{0}: {1}", LocalizationManager.Instance.Get("weeklyevent.menu.globalEventGoal"),
            NumberUtils.GetGroupSeparatedNumber(PersonalWeeklyEventRewardsMgr.Instance.Rewards[WeeklyEventManager.Instance.EventData.EventType].ElementAt(currentStage).Key));
    }

    private void OnEnable()
    {
        // Paired with PopFps in OnDisable under the same type-name key.
        FpsManager.Instance.PushHighFps(GetType().Name);

        // Slides the stripes from their current x toward 20 over 2 s and restarts forever; killing
        // the tween puts them back at 0.
        barTweener = DOTween.To(() => diagonalLines.transform.localPosition.x, x => diagonalLines.transform.localPosition = new Vector3(x, 0f, 0f), 20f, 2f)
            .SetLoops(-1)
            .SetEase(Ease.Linear)
            .OnKill(() => diagonalLines.transform.localPosition = new Vector3(0f, 0f, 0f));

        // Without a server total the stripes still run, but the counter, stage and bar keep
        // whatever they showed before.
        if (WeeklyEventManager.Instance.Me == null || !WeeklyEventManager.Instance.Me.Total.HasValue)
            return;

        boxCounter.text = WeeklyEventManager.Instance.RememberedTotal.ToString();
        currentStage = 0;

        foreach (var item in PersonalWeeklyEventRewardsMgr.Instance.Rewards[WeeklyEventManager.EventTypes.Xmas])
        {
            // Advances past every stage whose threshold the remembered total has already reached,
            // stopping at the last stage so a finished track still has a valid goal.
            if (item.Key <= WeeklyEventManager.Instance.RememberedTotal && currentStage < PersonalWeeklyEventRewardsMgr.Instance.Rewards[WeeklyEventManager.EventTypes.Xmas].Count-1)
            {
                currentStage++;
                personalGoalText.text = string.Format("{0}: {1}", LocalizationManager.Instance.Get("weeklyevent.menu.globalEventGoal"),
                NumberUtils.GetGroupSeparatedNumber(PersonalWeeklyEventRewardsMgr.Instance.Rewards[WeeklyEventManager.Instance.EventData.EventType].ElementAt(currentStage).Key));
            }
        }

        // Example: thresholds 100, 300 and 600 with a remembered total of 350 leave currentStage
        // at 2, so the bar spans 300 to 600.
        currentMin = currentStage > 0 ? PersonalWeeklyEventRewardsMgr.Instance.Rewards[WeeklyEventManager.EventTypes.Xmas].ElementAt(currentStage - 1).Key : 0;
        currentMax = PersonalWeeklyEventRewardsMgr.Instance.Rewards[WeeklyEventManager.EventTypes.Xmas].ElementAt(currentStage).Key;
        // Counts from the last shown total up to the new one; if the new total is lower, the loop
        // body never runs and only the remembered value is lowered.
        StartCoroutine(CoFillBar(WeeklyEventManager.Instance.RememberedTotal, WeeklyEventManager.Instance.Me.Total.Value));
    }

    IEnumerator CoFillBar(int start, int stop)
    {
        for (int i = start; i <= stop; i++)
        {
            RefreshBarFiller(i);
            boxCounter.text = i.ToString();
            WeeklyEventManager.Instance.RememberedTotal = i;
           
            var time = 0f;

            // Small counts step slowly and large ones quickly; the first 25 points take 0.12 s
            // each, about 3 s in all.
            if (i < 25)
                time = 0.12f;
            else if (i < 75)
                time = 0.06f;
            else if (i < 150)
                time = 0.04f;
            else if (i < 250)
                time = 0.03f;
            else if (i < 400)
                time = 0.02f;
            else if (i < 500)
                time = 0.03f;
            else
                time = 0.01f;

            yield return new WaitForSeconds(time);
        }
        // Each counted point is remembered at once, so a fill stopped by disabling resumes from
        // there next time; a total that came in during the fill is counted on the next one.
        WeeklyEventManager.Instance.RememberedTotal = stop;
    }

    private void OnDisable()
    {
        FpsManager.Instance.PopFps(GetType().Name);

        if (barTweener != null)
        {
            barTweener.Kill();
            barTweener = null;
        }
    }

    void RefreshBarFiller(int x)
    {
        // Bar offset is the covered fraction of the stage times 320, clamped to 0..320; with
        // bounds 300 and 600, a count of 450 gives 0.5 and x = 160.
        var stageRange = currentMax - currentMin;
        var stageProgress = x - currentMin;
        var coef = (float)stageProgress / stageRange;
        var newBarSize = new Vector3(320f * coef, 0f, 0f);
        barFiller.localPosition = newBarSize;
        if (barFiller.localPosition.x < 0)
            barFiller.localPosition = Vector3.zero;
        if (barFiller.localPosition.x > 320)
            barFiller.localPosition = new Vector3(320, 0f, 0f);

        // Fires when the count reaches the stage threshold, but not on the remembered total, whose
        // rewards were given before; the stage then advances so each reward is given once.
        if (stageProgress == stageRange && x > WeeklyEventManager.Instance.RememberedTotal)
        {
            var giveMe = PersonalWeeklyEventRewardsMgr.Instance.Rewards[WeeklyEventManager.EventTypes.Xmas].ElementAt(currentStage).Value;

            // An InvalidOperationException from this block is swallowed, so the stage below still
            // advances.
            try
            {
                // A reward whose coin amount is exactly 1 clears the lock flag and marks the
                // h_lester unit bought, instead of being given and animated.
                if (giveMe.Currencies[InGameCurrencies.Coins] == 1)
                {
                    WeeklyEventManager.Instance.IsLesterLocked = false;
                    UnitsManager.Instance.SetUnitBought(CreatureTemplate.CreatureType.h_lester, true, UnitsManager.UnitBuyMethod.WeeklyEvent, null, 0);
                }
                else
                {
                    giveMe.Give();
                    Game.Instance.FlyingRewardAnimator.AnimateReward(giveMe, SetStartPosition);
                }
            }
            catch (InvalidOperationException)
            { }

            // On the last stage the range stays put; later counts pass the threshold and pay nothing.
            if (currentStage < PersonalWeeklyEventRewardsMgr.Instance.Rewards[WeeklyEventManager.EventTypes.Xmas].Count - 1)
            {
                currentStage++;
                personalGoalText.text = string.Format("{0}: {1}", LocalizationManager.Instance.Get("weeklyevent.menu.globalEventGoal"),
                NumberUtils.GetGroupSeparatedNumber(PersonalWeeklyEventRewardsMgr.Instance.Rewards[WeeklyEventManager.Instance.EventData.EventType].ElementAt(currentStage).Key));

                // currentStage is at least 1 here, so the minimum is always the threshold just
                // reached.
                currentMin = currentStage > 0 ? PersonalWeeklyEventRewardsMgr.Instance.Rewards[WeeklyEventManager.EventTypes.Xmas].ElementAt(currentStage - 1).Key : 0;
                currentMax = PersonalWeeklyEventRewardsMgr.Instance.Rewards[WeeklyEventManager.EventTypes.Xmas].ElementAt(currentStage).Key;
            }
        }
    }

    private void SetStartPosition(RewardType rewardType, FlyingRewardAnimator.Positions positions)
    {
        // Callback for the flying reward, which makes its animation start at the header icon.
        positions.StartPosition = new FlyingMoney.AnimPosition(icon);
    }
}
