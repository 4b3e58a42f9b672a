using System.Collections.Generic;
using System.Linq;
using Leaderboards;
using UnityEngine;
using UnityEngine.UI;

class WeeklyEventMenuPanelsController : MonoBehaviour
{
    [SerializeField]
    private WeeklyEventPanel prefabPanel;
    [SerializeField]
    private WeeklyEventRewardPanel prefabRewardPanel;
    [SerializeField]
    private VerticalLayoutGroup panelsGroup;
    [SerializeField]
    private WeeklyEventPanel panelMe;

    private List<WeeklyEventPanel> panels = new List<WeeklyEventPanel>();
    private List<WeeklyEventRewardPanel> rewardPanels = new List<WeeklyEventRewardPanel>();
    private WeeklyEventPanel panelMeInTop;
    private Vector3[] panelMeCorners = new Vector3[4];
    private Vector3[] panelMeInTopCorners = new Vector3[4];
    private bool isInited;

    private void Awake()
    {
        var rewardsEnumerator = WeeklyEventManager.EventRewards.Rewards.GetEnumerator();
        for (int i = 0; i < 201; i++)
        {
            if (CanShowRewardPanelAtPosition(i) && rewardsEnumerator.MoveNext())
            {
                var rewardPanel = Instantiate(prefabRewardPanel, panelsGroup.transform);
                rewardPanel.Init(rewardsEnumerator.Current);
                rewardPanels.Add(rewardPanel);
            }

            var panel = Instantiate(prefabPanel, panelsGroup.transform);
            panels.Add(panel);
        }

        ((RectTransform)panelMe.transform).GetWorldCorners(panelMeCorners);
        WeeklyEventManager.Instance.TopUpdated += Instance_TopUpdated;
    }

    private void OnDestroy()
    {
        WeeklyEventManager.Instance.TopUpdated -= Instance_TopUpdated;
    }

    private void OnEnable()
    {
        if (!isInited)
        {
            Instance_TopUpdated();
        }
    }

    void Instance_TopUpdated()
    {
        int topCount = 0;
        if (WeeklyEventManager.Instance.Top != null)
        {
            topCount = WeeklyEventManager.Instance.Top.Length;
            isInited = true;
        }
        else
        {
            return;
        }

        var userGcid = LeaderboardService.Instance.PlayerId;

        var rewardPanelsEnumerator = rewardPanels.GetEnumerator();
        panelMeInTop = null;

        for (int i = 0; i < 200; i++)
        {
            var panel = panels[i];
            if (i >= topCount)
            {
                panel.gameObject.SetActive(false);

                if (rewardPanelsEnumerator.MoveNext())
                {
                    rewardPanelsEnumerator.Current.gameObject.SetActive(false);
                }
                continue;
            }

            if (CanShowRewardPanelAtPosition(i) && rewardPanelsEnumerator.MoveNext())
            {
                rewardPanelsEnumerator.Current.gameObject.SetActive(true);
            }

            var player = WeeklyEventManager.Instance.Top[i];

            if (player == null)
            {
                Debug.LogErrorFormat("player \"{0}\" in top is null. gcid: {1}", i, userGcid);
                continue;
            }

            var deckRender = "???";
            if (player.Deck == null || player.Deck.Length < 1)
            {
                Debug.LogErrorFormat("player's deck is broken. player index: {0}, userGcid: {1}", i, userGcid);
            }
            else
            {
                deckRender = player.Deck[0].ToString();
            }

            var nickRender = player.Nick;
            if (string.IsNullOrEmpty(nickRender))
            {
#if !FINAL_BUILD
                Debug.LogErrorFormat("player's nick is broken. player index: {0}, userGcid: {1}", i, userGcid);
#endif
                nickRender = "???";
            }

            var bestScoreRender = player.Best.ToString();
            var allTimeScoreRender = player.Score.ToString();

            panel.gameObject.SetActive(true);
            panel.Init(i, deckRender, nickRender, bestScoreRender, allTimeScoreRender);

            var isItMe = (i + 1) == WeeklyEventManager.Instance.CurrentPlayerTopPosition;
            if (isItMe)
            {
                panelMe.Init(i, deckRender, nickRender, bestScoreRender, allTimeScoreRender);
                panelMe.MarkAsMe();

                panelMeInTop = panel;
                panelMeInTop.MarkAsMe();
            }
        }

        if (panelMeInTop == null && WeeklyEventManager.Instance.Me != null && WeeklyEventManager.Instance.Me.Attempt > 0)
        {
            panelMe.Init(-1, RankStorage.Instance.PlayerLevel.ToString(), LeaderboardService.Instance.PlayerAlias, WeeklyEventManager.Instance.Me.Best.ToString(), WeeklyEventManager.Instance.Me.Total.ToString());
            panelMe.MarkAsMe();
            panelMeInTop = panels[200];
            panelMeInTop.Init(-1, RankStorage.Instance.PlayerLevel.ToString(), LeaderboardService.Instance.PlayerAlias, WeeklyEventManager.Instance.Me.Best.ToString(), WeeklyEventManager.Instance.Me.Total.ToString());
            panelMeInTop.MarkAsMe();
            panelMeInTop.gameObject.SetActive(true);
        }
    }

    void Update()
    {
        if (!isActiveAndEnabled || panelMeInTop == null)
            return;

        ((RectTransform)panelMeInTop.transform).GetWorldCorners(panelMeInTopCorners);
        var needShowMePanel = panelMeCorners[3].y > panelMeInTopCorners[0].y;
        if (panelMe.gameObject.activeInHierarchy ^ needShowMePanel)
            panelMe.gameObject.SetActive(needShowMePanel);
    }

    private bool CanShowRewardPanelAtPosition(int position)
    {
        return WeeklyEventManager.EventRewards.Rewards.Any(x => x.PositionsForReward.MinValue - 1 == position);
    }

    private void OnDisable()
    {
        panelMe.gameObject.SetActive(false);
    }
}
