/*
 * Holds the battle tuning values as one shared instance. The instance is built from the
 * data/battleparams text asset with Json.NET on the first read of Instance. Json.NET fills every
 * property through its private setter, so the values can't change after loading. The sandstorm's
 * waves sit in nested lists, with one list for each variant.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Battle tuning values, read from data/battleparams.json on first use.
/// </summary>
public class BattleParams
{
    public class SandWave
    {
        /// <summary>
        /// The JsonProperty attribute lets Json.NET write through the private setter; a key missing
        /// from the JSON leaves the value at 0.
        /// </summary>
        [JsonProperty] public float Duration { get; private set; }
        [JsonProperty] public float Range { get; private set; }
        [JsonProperty] public float Delay { get; private set; }
    }

    /// <summary>
    /// The sandstorm's wave lists, one per variant.
    /// </summary>
    public class SandWaves
    {
        /// <summary>
        /// The field is private, so only Json.NET fills it. Without a sandstorm entry the list
        /// stays empty.
        /// </summary>
        [JsonProperty] private List<List<SandWave>> variants = new List<List<SandWave>>();

        /// <summary>
        /// An index outside the variants throws ArgumentOutOfRangeException; for example, variant 2
        /// fails when only two variants are loaded.
        /// </summary>
        public List<SandWave> GetWaves(int variant)
        {
            return variants[variant];
        }
    }

    private static BattleParams instance;

    public static BattleParams Instance
    {
        get
        {
            // The file is parsed once. Later reads return the same object until the program
            // restarts.
            if (instance == null)
                instance = JsonConvert.DeserializeObject<BattleParams>(Resources.Load<TextAsset>("data/battleparams").text);
            return instance;
        }
    }

    [JsonProperty] public int AlienCopRestoreHP { get; private set; }
    [JsonProperty] public string AustinBattleLoot { get; private set; }
    [JsonProperty] public int BanditTruckMissionId { get; private set; }
    [JsonProperty] public float ChopperHealCooldown { get; private set; }
    [JsonProperty] public float ChopperPercentForHeal { get; private set; }
    [JsonProperty] public float GrenaderGrenadeCooldownSeconds { get; private set; }
    [JsonProperty] public float MedkitHealCount { get; private set; }
    [JsonProperty] public float MedkitHealDelaySec { get; private set; }
    [JsonProperty] public float PsyMaxPushDistance { get; private set; }
    [JsonProperty] public float PsyPushForce { get; private set; }
    [JsonProperty] public float PsyPushSpeed { get; private set; }
    /// <summary>
    /// This is null when the JSON has no entry for it.
    /// </summary>
    [JsonProperty] public SandWaves SandWaveData { get; private set; }
    [JsonProperty] public int ShieldRadius { get; private set; }
    [JsonProperty] public float StartingCooldownSkipSeconds { get; private set; }
    [JsonProperty] public int TurretOnReloadDamage { get; private set; }
    [JsonProperty] public float TurretRechargeTime { get; private set; }
    [JsonProperty] public int WaterBuffDropAmount { get; private set; }
    [JsonProperty] public float WaterGainSpeedPer10Seconds { get; private set; }
}
