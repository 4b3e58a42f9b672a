/*
 * Holds one mission's configuration as settable properties, plus a few helpers that derive data
 * from them. UpdateMainWaveHasBandits parses ZombieMainWave through Spawner and stores whether any
 * runner in it is a bandit. MainWaveHasBandits is only recomputed by that call, so it has to run
 * after IsEvent and ZombieMainWave are set. GetReward chooses first-win or repeat coin and XP
 * values. MissionObject.Parse turns a JSON array into named objects with X and Z positions.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class MissionInfo
{
    public class ExtraCar
    {
        public string Name { get; set; }
        public Vector3 Position { get; set; }
        public string ExtraWave { get; set; }
        public string ExtraReward { get; set; }
    }

    private ExtraCar extraCarInfo = new ExtraCar();
    private List<int> sandWavesVariants = new List<int>();

    public int Id { get; set; }

    public bool IsAdditional { get; set; }

    public int SetId {get; set;}

    public bool WithBarricade { get; set; }

    public bool IsEvent { get; set; }

    public uint HP { get; set; }

    public string InBattleReward { get; set; }

    public int WaterDropInterval { get; set; }

    public int WaterPerDrop { get; set; }

    public int FirstCoins { get; set; }

    public int NextCoins { get; set; }

    public int FirstXP { get; set; }

    public int NextXP { get; set; }

    public string RewardItems { get; set; }

    public string UnlockedUnit { get; set; }

    public string ZombieStartWave { get; set; }

    public string ZombieMainWave { get; set; }

    public int MissionTimeSeconds { get; set; }

    public string ZombieFinalWave { get; set; }

    public string SpawnUnderTheRoad { get; set; }

    public string ForegroundName { get; set; }

    public string BackgroundName { get; set; }

    public string ZombieSpawnDensity { get; set; }

    public int NoiseLevel { get; set; }

    public string NoiseDeck { get; set; }

    public int UnlockStars { get; set; }

    public int MissionComplexity { get; set; }
    
    public bool MainWaveHasBandits { get; private set; }
    
    public int SandEffecMinCooldown { get; set; }

    public int SandEffecMaxCooldown { get; set; }

    /// <summary>
    /// There is no setter, so callers fill or clear this same list in place.
    /// </summary>
    public List<int> SandWavesVariants { get { return sandWavesVariants;} }

    public Color? CameraOverlayColor { get; set; }

    public List<MissionObject> MissionObjects { get; set; }

    public string Weather { get; set; }

    public WeatherTypes WeatherType { get; set; }

    /// <summary>
    /// The getter never returns null: it recreates the holder if the field is empty, so callers can
    /// set members on it directly.
    /// </summary>
    public ExtraCar ExtraCarInfo
    {
        get
        {
            if (extraCarInfo == null)
            {
                extraCarInfo = new ExtraCar();
            }

            return extraCarInfo;
        }
    }
    
    public void UpdateMainWaveHasBandits()
    {
        if (IsEvent)
        {
            // Event missions parse into several decks, and the flag is true if any single one of
            // them contains a bandit.
            var deck = Spawner.ParseDeckForEventMission(ZombieMainWave);
            MainWaveHasBandits = deck.Any(w => IsHaveBanditsInDeck(w));
        }
        else
        {
            var deck = Spawner.ParseDeckFromString(ZombieMainWave);
            MainWaveHasBandits = IsHaveBanditsInDeck(deck);
        }
    }

    private bool IsHaveBanditsInDeck(List<DeckItem> deck)
    {
        // An entry counts only when it is a Runner and UnitsManager reports its creature type as a
        // bandit. Bandit types placed under other entry types are ignored.
        return deck.Any(item => item.Type == CreatureTypes.Runner && UnitsManager.IsBandit(item.CreatureType));
    }
    
    public enum WeatherTypes
    {
        None = 0,
        Sandstorm = 1,
        Rain = 2
    }

    public QuestReward GetReward(bool isFirstWin)
    {
        var reward = new QuestReward();
        // For example, with isFirstWin true, FirstCoins 100 and FirstXP 20, the reward holds 100
        // Coins and 20 XP. With false, it takes NextCoins and NextXP instead.
        reward.Currencies[InGameCurrencies.Coins] = isFirstWin ? FirstCoins : NextCoins;
        reward.XP = isFirstWin ? FirstXP : NextXP;
        return reward;
    }

    public class MissionObject
    {
        public string Name { get; set; }
        public int X { get; set; }
        public int Z { get; set; }

        public static List<MissionObject> Parse(object raw)
        {
            var result = new List<MissionObject>();

            // A null or empty raw value gives an empty list rather than an error.
            if (raw == null)
                return result;

            var rawString = raw.ToString();
            if (string.IsNullOrEmpty(rawString))
                return result;

            // Non-empty text must be a JSON array, or JArray.Parse throws. Each element maps onto
            // Name, X and Z by property name.
            var rawJson = JArray.Parse(rawString);
            foreach (var o in rawJson)
            {
                var item = o.ToObject<MissionObject>();
                result.Add(item);
            }

            return result;
        }
    }
}
