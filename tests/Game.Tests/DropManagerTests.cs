/*
 * Tests DropManager's weighted picks with a rigged generator, and its loading of a generator for
 * each seed from an empty save.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SaveGame;
using Xunit;

public class DropManagerTests
{
    /// <summary>
    /// A generator whose next roll the test sets.
    /// </summary>
    private class FixedRoll : Random
    {
        /// <summary>
        /// Every Next(min, max) call returns this value, whatever the range.
        /// </summary>
        public int Roll;

        public override int Next(int minValue, int maxValue)
        {
            return Roll;
        }
    }

    /// <summary>
    /// Finds nothing: each load returns the default, as when there is no save.
    /// </summary>
    private class EmptyLoader : ILoader
    {
        public T LoadItem<T>(string key, T defaultValue)
        {
            return defaultValue;
        }

        public bool LoadItem<T>(string key, out T value, T defaultValue)
        {
            value = defaultValue;
            return false;
        }
    }

    private static FixedRoll RigCommon(DropManager manager)
    {
        var roll = new FixedRoll();
        // Reaches the private randomGenerators map by reflection and swaps the Common generator
        // for the fixed one.
        var generators = (Dictionary<DropManager.RandomSeed, Random>)typeof(DropManager)
            .GetField("randomGenerators", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        generators[DropManager.RandomSeed.Common] = roll;
        return roll;
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(1, 1)]
    [InlineData(3, 1)]
    public void WeightedPickFollowsTheWeightsInIndexOrder(int roll, int picked)
    {
        var manager = new DropManager();
        RigCommon(manager).Roll = roll;
        int[] weights = { 1, 3 };

        // Weights 1 and 3 total 4, so roll 0 picks index 0 and rolls 1 to 3 pick index 1.
        Assert.Equal(picked, manager.GenerateBySeed(2, i => i, i => weights[i], DropManager.RandomSeed.Common));
    }

    [Fact]
    public void LoadWithNothingSavedGivesEverySeedAGenerator()
    {
        var manager = new DropManager();
        // Before OnLoad no generator exists, so the lookup throws.
        Assert.Throws<KeyNotFoundException>(() => manager.RandomInt(0, 10, DropManager.RandomSeed.Roulette));

        manager.CleanupBeforeOnLoad();
        manager.OnLoad(new EmptyLoader(), new EmptyLoader());

        foreach (DropManager.RandomSeed seed in Enum.GetValues(typeof(DropManager.RandomSeed)))
        {
            // After loading, every seed except None has a generator, and RandomInt(0, 10) stays
            // within 0 to 9.
            if (seed != DropManager.RandomSeed.None)
                Assert.InRange(manager.RandomInt(0, 10, seed), 0, 9);
        }
    }
}
