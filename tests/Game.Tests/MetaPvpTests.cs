/*
 * Runs PvP battles with seed 1 and checks their start, the judge that decides when a team is
 * empty, a room of enemies fought in turn, and the Room JSON. EmptyTeam ends a battle directly
 * through the controller's private handler, and RunToEndMenu steps frames until the end menu
 * appears.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class MetaPvpTests
{
    private static void StartPvp()
    {
        Scenes.Start(PlayerOptions.Parse(new[] { "Battle", "--pvp", "--seed", "1" }));
    }

    private static string EndMenuText()
    {
        return GameObject.Find("CanvasHUD/Menus/EndPVPBattleMenu/Result").GetComponent<UnityEngine.UI.Text>().text;
    }

    // As the judge reports it.
    private static void EmptyTeam(UnitTeam team)
    {
        // Invoked by reflection on the non-public instance method, with the team as its only
        // argument.
        typeof(GameController).GetMethod("PVPOnTeamBecomeEmpty", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(GameController.Instance, new object[] { team });
    }

    private static bool RunToEndMenu(float seconds)
    {
        // Checks once per second of frame time, so the menu may appear up to a second before it is
        // seen.
        for (float t = 0; t < seconds; t += 1f)
        {
            InputLines.RunFrames(1f);
            if (MenuManager.Instance.IsShown<EndPVPBattleMenu>())
                return true;
        }
        return false;
    }

    [Fact]
    public void APvpBattleStartsWithBothDecksAndTheBannerAndEndsAtTheEndMenu()
    {
        StartPvp();
        var controller = GameController.Instance;
        Assert.NotNull(GameObject.Find("neutralTeamSpawner"));
        // The GUI is blocked at the start and free after 3.5 s.
        Assert.True(controller.PVPBattleGui.Blocked);

        var enemy = GameObject.Find("busPresenterEnemy").transform;
        Assert.Equal(new Vector3(-300, 141, 145), GameObject.Find("busPresenter").transform.position);
        Assert.Equal(new Vector3(300, 141, 145), enemy.position);
        // The enemy's mileage is the first Next(2500) of a generator seeded with the hash of the
        // id "u_1001".
        Assert.Equal(new System.Random("u_1001".GetHashCode()).Next(2500), enemy.GetComponent<BusPresenter>().Mileage);

        var units = Object.FindObjectsOfType<CommonUnitBehaviour>();
        Assert.Equal(3, units.Count(u => u.Team == UnitTeam.Left));
        Assert.Equal(3, units.Count(u => u.Team == UnitTeam.Right));

        InputLines.RunFrames(3.5f);
        Assert.False(controller.PVPBattleGui.Blocked);

        Assert.True(RunToEndMenu(240f));
        // Either side may win; the menu text must begin with the word for the actual state.
        Assert.StartsWith(controller.BattleState == GameController.BattleStateEnum.LeftTeamWon ? "Victory" : "Defeat", EndMenuText());
    }

    [Fact]
    public void TheJudgeNeedsAKillPerDeckEntryAndAnInProgressEndIsALoss()
    {
        StartPvp();
        GameController.Instance.PVPJudge.Dispose();
        var enemies = Object.FindObjectsOfType<CommonUnitBehaviour>().Where(u => u.Team == UnitTeam.Right).ToList();
        var naked = enemies.First(u => u.CreatureType == CreatureTemplate.CreatureType.z_naked);
        var cop = enemies.First(u => u.CreatureType == CreatureTemplate.CreatureType.z_cop);

        var judge = new PVPBattleJudge();
        var emptied = new List<UnitTeam>();
        judge.TeamBecomeEmpty += emptied.Add;
        // The judge needs a kill for each deck entry: one z_naked and the z_cop leave the right
        // side not yet empty, the second z_naked empties it, and a further kill reports nothing
        // more.
        Events.Instance.RaiseUnitKilled(naked);
        Events.Instance.RaiseUnitKilled(cop);
        Assert.Empty(emptied);
        Events.Instance.RaiseUnitKilled(naked);
        Assert.Equal(UnitTeam.Right, Assert.Single(emptied));
        Events.Instance.RaiseUnitKilled(naked);
        Assert.Single(emptied);
        judge.Dispose();

        // A neutral team leaves the state InProgress, yet the battle ends, as a loss.
        EmptyTeam(UnitTeam.Neutral);
        Assert.True(RunToEndMenu(5f));
        Assert.Equal(GameController.BattleStateEnum.InProgress, GameController.Instance.BattleState);
        Assert.StartsWith("Defeat", EndMenuText());
    }

    [Fact]
    public void ARoomFightsItsEnemiesInTurnAndEndsAtTheEndMenu()
    {
        Scenes.Start(PlayerOptions.Parse(new[] { "Battle", "--pvp", "room", "--seed", "1" }));
        InputLines.RunFrames(0.5f);
        var first = GameController.Instance;
        // Half a second in, the room's current enemy is u_1001.
        Assert.Equal("u_1001", GameController.Settings.PVPSettings.CurrentEnemy.UserId);

        // The first battle won: the next enemy comes after a fade and a reload.
        EmptyTeam(UnitTeam.Right);
        // Five seconds cover the fade and reload: there is a new controller, the enemy is u_1002,
        // u_1001 is among the won battles, and no end menu is shown yet.
        InputLines.RunFrames(5f);
        var settings = GameController.Settings.PVPSettings;
        Assert.NotSame(first, GameController.Instance);
        Assert.Equal("u_1002", settings.CurrentEnemy.UserId);
        Assert.Equal(new[] { "u_1001" }, settings.WonBattles);
        Assert.False(MenuManager.Instance.IsShown<EndPVPBattleMenu>());

        // The last battle lost: the room ends.
        EmptyTeam(UnitTeam.Left);
        Assert.True(RunToEndMenu(5f));
        Assert.True(settings.IsFinished);
        // After the loss the room is finished and the end menu shows exactly this text.
        Assert.Equal("Defeat\nLeague 2\nBeaten before: u_1002\nBeaten now: u_1001", EndMenuText());
    }

    [Fact]
    public void ARoomReadsAndWritesItsJsonAndFindsWhoLeftAndWhoCame()
    {
        var prev = Room.FromJson(JObject.Parse("{\"League\":2,\"Ends\":100,\"UserIds\":[\"a\",\"b\"],\"Nicks\":[\"A\",\"B\"],\"Size\":2}"));
        Assert.Empty(prev.Medals);
        // With no CurUserLostTo in the JSON the value reads as null, but a round trip through
        // ToJson gives an empty list.
        Assert.Null(prev.CurUserLostTo);
        Assert.Empty(Room.FromJson(prev.ToJson()).CurUserLostTo);

        // A copy of the written JSON with users a, b replaced by b, c; writing it back reproduces
        // it exactly.
        var json = new JObject(prev.ToJson());
        json["UserIds"] = new JArray("b", "c");
        json["Nicks"] = new JArray("B", "C");
        json["CurUserLostTo"] = new JArray(1);
        var room = Room.FromJson(json);
        Assert.Equal(json.ToString(), room.ToJson().ToString());

        // Compared with prev, nick "A" has left and user id "c" has come.
        Assert.Equal(new[] { "A" }, room.GetDisappearedUsers(prev, Room.UsersGetOption.Nick));
        Assert.Equal(new[] { "c" }, room.GetAppearedUsers(prev, Room.UsersGetOption.UserId));
        json["Ends"] = 200;
        // With Ends at 200 instead of prev's 100, no user counts as disappeared.
        Assert.Empty(Room.FromJson(json).GetDisappearedUsers(prev, Room.UsersGetOption.Nick));
    }
}
