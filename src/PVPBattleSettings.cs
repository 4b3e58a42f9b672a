using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One PvP fight, or a league room's run of fights against its enemies in turn, and its results.
/// </summary>
public class PVPBattleSettings
{
    public PVPBattleSettings()
    {
        Enemies = new List<Enemy>();
        CurrentPlayerDeck = new List<PVPUnit>();
        WonBattles = new List<string>();
        NewDefeatedUserIds = new List<string>();
    }

    public BattleMode CurrentMode { get; set; }
    public int CurrentLeague { get; set; }
    public int InstaPromoteWins { get; set; }
    public List<PVPUnit> CurrentPlayerDeck { get; set; }
    public List<Enemy> Enemies { get; set; }
    public int CurrentBattleNumber { get; private set; }

    /// <summary>
    /// The ids of the enemies beaten in this run.
    /// </summary>
    public List<string> WonBattles { get; private set; }

    /// <summary>
    /// The enemies beaten before this run, and those beaten for the first time in it.
    /// </summary>
    public List<string> PrevDefeatedUserIds
    {
        get { return Enemies.Where(e => e.AlreadyDefeated).Select(e => e.UserId).ToList(); }
    }

    public List<string> NewDefeatedUserIds { get; private set; }

    public bool IsFinished { get; private set; }

    public Enemy CurrentEnemy
    {
        get { return Enemies[CurrentBattleNumber]; }
    }

    /// <summary>
    /// Records the fight and moves on to the next enemy.
    /// </summary>
    public void NextBattle(bool won)
    {
        RecordResult(won);
        CurrentBattleNumber++;
    }

    public void FinishLastBattle(bool won)
    {
        RecordResult(won);
        IsFinished = true;
    }

    private void RecordResult(bool won)
    {
        if (!won)
            return;

        WonBattles.Add(CurrentEnemy.UserId);
        if (!CurrentEnemy.AlreadyDefeated)
            NewDefeatedUserIds.Add(CurrentEnemy.UserId);
    }

    public enum BattleMode
    {
        User,
        Room
    }

    public class Enemy
    {
        public Enemy()
        {
            EquippedParts = new List<OwnedPart>();
            Deck = new List<PVPUnit>();
        }

        public string UserId { get; set; }
        public string Nick { get; set; }
        public bool AlreadyDefeated { get; set; }
        public PaintManager.Paint BusPaint { get; set; }
        public List<OwnedPart> EquippedParts { get; set; }
        public List<PVPUnit> Deck { get; set; }
    }
}
