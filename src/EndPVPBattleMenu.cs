/*
 * Fills one text with the outcome: UserFightInit does it for a single fight, and RoomFightInit for
 * a room, with the users beaten before and now. Continue makes the same call as DefeatMenu's exit
 * button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end of a PvP fight or room: the result, and back to the map.
/// </summary>
public class EndPVPBattleMenu : CommonMenu
{
    [SerializeField] private TextV2 resultText;
    [SerializeField] private Button buttonContinue;

    protected override void Awake()
    {
        base.Awake();
        buttonContinue.onClick.AddListener(() => GameController.Instance.ExitFromBattle(false, true));
    }

    public void UserFightInit(GameController.BattleStateEnum state, int league)
    {
        // Any state other than LeftTeamWon shows Defeat.
        resultText.text = string.Format("{0}\nLeague {1}", state == GameController.BattleStateEnum.LeftTeamWon ? "Victory" : "Defeat", league);
    }

    public void RoomFightInit(List<string> prevDefeatedUserIds, List<string> newDefeatedUserIds, bool wonLastBattle, int league)
    {
        // An empty list leaves its line blank after the colon.
        resultText.text = string.Format("{0}\nLeague {1}\nBeaten before: {2}\nBeaten now: {3}",
            wonLastBattle ? "Victory" : "Defeat", league, string.Join(", ", prevDefeatedUserIds), string.Join(", ", newDefeatedUserIds));
    }
}
