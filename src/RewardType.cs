/// <summary>
/// One kind of reward in a flight of rewards, such as the coins of a reward.
/// </summary>
public class RewardType
{
    public RewardType(QuestReward part)
    {
        Part = part;
    }

    public QuestReward Part { get; private set; }

    public string Name
    {
        get { return QuestRewardSaveToString.SaveToString(Part); }
    }
}
