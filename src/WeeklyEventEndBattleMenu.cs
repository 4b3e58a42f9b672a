using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end of an event battle: the zombies killed, and what the battle won, which is given when the
/// menu shows: the barricades' rewards and the personal kill rewards.
/// </summary>
public class WeeklyEventEndBattleMenu : CommonMenu
{
    [SerializeField] private TextV2 killedText;
    [SerializeField] private RewardPanel rewardPanel;
    [SerializeField] private Button buttonOk;

    protected override void Awake()
    {
        base.Awake();
        buttonOk.onClick.AddListener(OnOkClicked);
    }

    public override void Show()
    {
        base.Show();

        killedText.text = NumberUtils.GetGroupSeparatedNumber(MenuManager.Instance.ZombiesCounter.ZombiesKilled);
        QuestReward reward = GameController.Instance.EventGotItemsCounter ?? new QuestReward();
        QuestReward personalReward = PersonalWeeklyEventRewardsMgr.Instance.PreparedReward;
        if (personalReward != null)
            reward += personalReward;

        reward.Give();
        rewardPanel.Set(reward, true, true);
        Debug.Log("WeeklyEventEndBattleMenu: " + MenuManager.Instance.ZombiesCounter.ZombiesKilled + " zombies, reward " + QuestRewardSaveToString.SaveToString(reward));
    }

    private void OnOkClicked()
    {
        RaiseMenuClosed();
        GameController.Instance.ExitFromBattle(false, true);
    }
}
