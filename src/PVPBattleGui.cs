/*
 * Drives the PvP start and result banners through coroutines on this component. ShowBattleStart
 * fills the start text, sets Blocked and plays the gong, and after startDuration seconds it hides
 * the banner and clears Blocked. ShowBattleResult shows victory or defeat with its sound, then
 * calls the caller's callback after resultDuration.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The PvP banners: the battle start, which holds the units back (Blocked) while it shows, and the
/// result.
/// </summary>
public class PVPBattleGui : MonoBehaviour
{
    [SerializeField] private GameObject startBanner;
    [SerializeField] private TextV2 startText;
    [SerializeField] private GameObject resultBanner;
    [SerializeField] private TextV2 resultText;
    [SerializeField] private float startDuration = 3f;
    [SerializeField] private float resultDuration = 2f;

    public event Action BlockedSet = () => { };

    private bool blocked;

    /// <summary>
    /// The setter raises BlockedSet on every assignment, even when the value is unchanged, so
    /// listeners hear both the block and the release.
    /// </summary>
    public bool Blocked
    {
        get { return blocked; }
        private set
        {
            blocked = value;
            BlockedSet();
        }
    }

    public void ShowBattleStart(string playerNick, string enemyNick, int battleNumber, int wonBattles, int instaPromoteWins, bool enemyAlreadyDefeated)
    {
        // The battle number is shown one-based: battleNumber 0 with 1 win of 3 reads "Battle 1,
        // won 1 of 3".
        startText.text = string.Format("{0} vs {1}{2}\nBattle {3}, won {4} of {5}",
            playerNick, enemyNick, enemyAlreadyDefeated ? " (beaten before)" : "", battleNumber + 1, wonBattles, instaPromoteWins);
        startBanner.SetActive(true);
        resultBanner.SetActive(false);
        // Blocked goes true before the coroutine starts, so listeners see the block at once and
        // the release only after the wait.
        Blocked = true;
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PVPStartGong());
        StartCoroutine(CoEndStart());
    }

    private IEnumerator CoEndStart()
    {
        // WaitForSeconds runs on scaled time, so a changed time scale stretches or shortens how
        // long the units stay held.
        yield return new WaitForSeconds(startDuration);
        startBanner.SetActive(false);
        Blocked = false;
    }

    /// <summary>
    /// Shows the result, then calls onShown.
    /// </summary>
    public void ShowBattleResult(GameController.BattleStateEnum state, Action onShown)
    {
        // Any state other than LeftTeamWon is shown as a defeat.
        bool won = state == GameController.BattleStateEnum.LeftTeamWon;
        resultText.text = won ? "Victory" : "Defeat";
        resultBanner.SetActive(true);
        if (won)
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PVPReward());
        else
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PVPStarWithoutWin());
        StartCoroutine(CoEndResult(onShown));
    }

    private IEnumerator CoEndResult(Action onShown)
    {
        yield return new WaitForSeconds(resultDuration);
        // The result banner stays active. Hiding it is left to whatever onShown does.
        onShown();
    }
}
