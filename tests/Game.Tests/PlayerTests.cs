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
}
