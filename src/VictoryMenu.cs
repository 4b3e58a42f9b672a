/*
 * Filling the victory window also pays the reward. Init counts the stars from the human base's
 * remaining health and calls Give on the mission's actual reward. It then plays one star sound per
 * star and shows the coins and XP. The continue button is wired once in Awake and exits the
 * battle.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after a won campaign battle: the stars and the mission reward, which it gives; continue
/// leaves the battle.
/// </summary>
public class VictoryMenu : WindowMenu
{
    [SerializeField] private Button buttonContinue;
    [SerializeField] private Text textStars;
    [SerializeField] private Text textReward;

    protected override void Awake()
    {
        base.Awake();
        buttonContinue.onClick.AddListener(() => GameController.Instance.ExitFromBattle(false, true));
    }

    public void Init()
    {
        MissionInfo mission = GameController.Settings.Mission;
        int stars = MissionsStorage.Instance.GetStarCountForBusHP(GameController.Instance.HumanBase.HealthPoints, mission);
        MissionsStorage.ActualMissionReward reward = GameController.Instance.BattleLoot.ActualMissionItemsReward;
        reward.Reward.Give();

        textStars.text = stars.ToString();
        for (int i = 0; i < stars; i++)
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.Star());
        textReward.text = reward.Reward.Currencies[InGameCurrencies.Coins] + " coins, " + reward.Reward.XP + " XP";
        Debug.Log("VictoryMenu: mission " + mission.Id + " won, stars " + stars + ", reward " + textReward.text +
                  (reward.IsFirstWin ? " (first win)" : ""));
    }
}
