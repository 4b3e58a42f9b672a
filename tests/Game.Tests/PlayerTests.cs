/*
 * Starts whole scenes from command-line style options and runs frames to check a battle start: the
 * fade clears within one second, and a mission given at a Map start carries into a later Battle
 * scene.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void BattleSceneStartsAndItsFadeRunsToTheEnd()
    {
        Scenes.Start(PlayerOptions.Parse(new[] { "Battle" }));
        var fade = Object.FindObjectOfType<BattleFadeController>();
        Assert.True(fade.gameObject.activeSelf);

        InputLines.RunFrames(1f);

        Assert.False(fade.gameObject.activeSelf);
        Assert.NotNull(Game.Instance);
    }

    [Fact]
    public void ABattleLoadedAfterAMapStartRunsTheMissionOfTheCommandLine()
    {
        var options = PlayerOptions.Parse(new[] { "Map", "--mission", "2" });
        Scenes.Start(options);
        // The scene command runs with the same parsed options, so --mission 2 reaches the battle.
        new InputLines(options).Execute("scene Battle");
        InputLines.RunFrames(1f);

        Assert.Equal(2, GameController.Settings.Mission.Id);
        Assert.Equal(2, MissionsStorage.Instance.LastPlayedMissionId);
        Assert.Equal(GameController.BattleStateEnum.InProgress, GameController.Instance.BattleState);
    }
}
