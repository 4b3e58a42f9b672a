using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The weekly event's rewards by leaderboard position, in position order.
/// </summary>
public class WeeklyEventRewardsStorage
{
    private readonly List<WeeklyEventReward> rewards = new List<WeeklyEventReward>();

    public IEnumerable<WeeklyEventReward> Rewards
    {
        get { return rewards; }
    }

    public void Clear()
    {
        rewards.Clear();
    }

    public void Add(WeeklyEventReward reward)
    {
        rewards.Add(reward);
        rewards.Sort((a, b) => a.PositionsForReward.MinValue.CompareTo(b.PositionsForReward.MinValue));
    }

    /// <summary>
    /// The reward for a place (1 is first), or null when no range holds it.
    /// </summary>
    public QuestReward GetReward(int position)
    {
        WeeklyEventReward reward = rewards.FirstOrDefault(r => r.PositionsForReward.IsValueInRange(position));
        return reward == null ? null : reward.Reward;
    }
}
