using System;
using UnityEngine;

/// <summary>
/// Items that an enemy's deck drops in a PvP battle: each enemy kill may drop one item of the
/// league's pool, once per enemy player (PVPManager.UsersWithDroppedItems).
/// </summary>
public class PVPInBattleItemsController : IDisposable
{
    private const float DropChance = 0.25f;

    private readonly int league;
    private bool dropsEnabled;

    public PVPInBattleItemsController(int league, bool dropsEnabled)
    {
        this.league = league;
        this.dropsEnabled = dropsEnabled;
        Events.Instance.UnitKilled += OnUnitKilled;
    }

    public ItemStorage.AbstractItem DroppedItem { get; private set; }

    private void OnUnitKilled(CommonUnitBehaviour unit)
    {
        if (!dropsEnabled || unit.Team != UnitTeam.Right)
            return;
        if (DropManager.Instance.RandomFloat(0f, 1f, DropManager.RandomSeed.Common) >= DropChance)
            return;

        // Higher leagues drop rarer items.
        var reward = QuestReward.Parse("RandomItems 1 " + (league >= 3 ? "EpicItem" : league >= 2 ? "RareItem" : "CommonItem"));
        reward.Resolve(DropManager.RandomSeed.Common, null);
        reward.Give();
        foreach (var item in reward.Items.Keys)
            DroppedItem = item;

        dropsEnabled = false;
        PVPManager.Instance.UsersWithDroppedItems.Add(GameController.Settings.PVPSettings.CurrentEnemy.UserId);
        Debug.Log("PVP: enemy dropped " + DroppedItem);
    }

    public void Dispose()
    {
        Events.Instance.UnitKilled -= OnUnitKilled;
    }
}
