using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flies an icon for each part of a reward from where it was won to the HUD.
/// </summary>
public class FlyingRewardAnimator : MonoBehaviour
{
    [SerializeField] private Image iconPrefab;
    [SerializeField] private float flightTime = 0.8f;

    /// <summary>
    /// setPositions may set where each part starts and ends; by default it flies from the screen's
    /// centre to the HUD's coins bar.
    /// </summary>
    public void AnimateReward(QuestReward reward, Action<RewardType, Positions> setPositions)
    {
        foreach (QuestReward part in QuestRewardSplit.Split(reward))
        {
            var rewardType = new RewardType(part);
            var positions = new Positions();
            if (setPositions != null)
                setPositions(rewardType, positions);

            Vector3 start = positions.StartPosition != null ? positions.StartPosition.Position : Vector3.zero;
            Vector3 end = positions.EndPosition != null ? positions.EndPosition.Position : DefaultEnd();
            Image icon = Instantiate(iconPrefab, transform);
            icon.name = "flying " + rewardType.Name;
            icon.transform.position = start;
            icon.transform.DOMove(end, flightTime).OnComplete(() => Destroy(icon.gameObject));
        }
    }

    private static Vector3 DefaultEnd()
    {
        return MenuManager.Instance != null && MenuManager.Instance.CoinsBar != null ? MenuManager.Instance.CoinsBar.position : Vector3.zero;
    }

    public class Positions
    {
        public FlyingMoney.AnimPosition StartPosition { get; set; }
        public FlyingMoney.AnimPosition EndPosition { get; set; }
    }
}
