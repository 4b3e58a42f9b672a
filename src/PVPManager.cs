using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The player's PvP league, deck and enemies (data/pvp.json), where deck slots stand on the field,
/// and the enemies who already dropped items.
/// </summary>
public class PVPManager
{
    private static PVPManager instance = new PVPManager();
    public static PVPManager Instance { get { return instance; } }

    private const int SlotsPerColumn = 3;
    private const float LeftFrontX = 70f;
    private const float RightFrontX = 170f;
    private const float ColumnWidth = 25f;
    private const float FirstRowZ = 15f;
    private const float RowDepth = 30f;

    private PVPManager()
    {
        UsersWithDroppedItems = new List<string>();
    }

    public List<string> UsersWithDroppedItems { get; private set; }

    /// <summary>
    /// Slots fill columns of three from the front line back: the left team faces right, the right
    /// team faces left.
    /// </summary>
    public Vector3 GetUnitPosition(int slot, UnitTeam team)
    {
        float back = (slot / SlotsPerColumn) * ColumnWidth;
        float x = team == UnitTeam.Left ? LeftFrontX - back : RightFrontX + back;
        return new Vector3(x, 0f, FirstRowZ + (slot % SlotsPerColumn) * RowDepth);
    }

    /// <summary>
    /// A fight against the first enemy of the player's league.
    /// </summary>
    public PVPBattleSettings CreateUserFightSettings()
    {
        return CreateFightSettings(PVPBattleSettings.BattleMode.User);
    }

    /// <summary>
    /// A league room: fights against all its enemies in turn.
    /// </summary>
    public PVPBattleSettings CreateRoomFightSettings()
    {
        return CreateFightSettings(PVPBattleSettings.BattleMode.Room);
    }

    private PVPBattleSettings CreateFightSettings(PVPBattleSettings.BattleMode mode)
    {
        var data = JObject.Parse(Resources.Load<TextAsset>("data/pvp").text);
        var settings = new PVPBattleSettings
        {
            CurrentMode = mode,
            CurrentLeague = (int)data["League"],
            InstaPromoteWins = (int)data["InstaPromoteWins"],
            CurrentPlayerDeck = data["PlayerDeck"].ToObject<List<PVPUnit>>(),
            Enemies = data["Enemies"].ToObject<List<PVPBattleSettings.Enemy>>()
        };

        if (mode == PVPBattleSettings.BattleMode.User)
            settings.Enemies.RemoveRange(1, settings.Enemies.Count - 1);
        return settings;
    }
}
