using UnityEngine;

/// <summary>
/// The reward of a range of places, shown above the range's first row of the leaderboard.
/// </summary>
public class WeeklyEventRewardPanel : MonoBehaviour
{
    [SerializeField] private TextV2 positionsText;
    [SerializeField] private RewardPanel rewardPanel;

    public void Init(WeeklyEventReward reward)
    {
        positionsText.text = reward.PositionsForReward.MinValue + "-" + reward.PositionsForReward.MaxValue;
        rewardPanel.Set(reward.Reward, true, false);
    }
}
