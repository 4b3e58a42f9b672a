using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a reward: its icon, its title and what it holds.
/// </summary>
public class RewardPanel : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private TextV2 title;
    [SerializeField] private TextV2 contents;

    public void Set(QuestReward reward, bool showIcon, bool showTitle)
    {
        icon.gameObject.SetActive(showIcon);
        title.gameObject.SetActive(showTitle);
        contents.text = QuestRewardSaveToString.SaveToString(reward);
    }

    /// <summary>
    /// The reward flies from this panel's icon unless setPositions says otherwise.
    /// </summary>
    public void AnimateFlyingReward(QuestReward reward, Action<RewardType, FlyingRewardAnimator.Positions> setPositions, bool hideIcon)
    {
        Game.Instance.FlyingRewardAnimator.AnimateReward(reward, (type, positions) =>
        {
            positions.StartPosition = new FlyingMoney.AnimPosition(icon);
            if (setPositions != null)
                setPositions(type, positions);
        });
        if (hideIcon)
            icon.gameObject.SetActive(false);
    }
}
