/*
 * Builds one barricade level's settings from a string-keyed dictionary. Every key is required, and
 * a missing one throws KeyNotFoundException. Numbers go through Convert.ToInt32, so non-numeric
 * text throws FormatException.
 */
using System;
using System.Collections.Generic;

class WeeklyEventBarricadeLevel
{
    public int Level { get; private set; }
    public string Reward { get; private set; }
    public int BanditBillCooldown { get; private set; }
    public string Wave { get; private set; }
    public int BaseHP { get; private set; }
    public int BanditBillDamage { get; private set; }
    public int BanditBillShootingDuration { get; private set; }

    /// <summary>
    /// Wave is read from the MainWave key. A null Reward or MainWave value throws on ToString,
    /// while a null numeric value becomes 0.
    /// </summary>
    public static WeeklyEventBarricadeLevel Parse(Dictionary<string, object> dict)
    {
        return new WeeklyEventBarricadeLevel
        {
            BaseHP = Convert.ToInt32(dict["BaseHP"]),
            BanditBillCooldown = Convert.ToInt32(dict["BanditBillCooldown"]),
            Level = Convert.ToInt32(dict["Level"]),
            Reward = dict["Reward"].ToString(),
            Wave = dict["MainWave"].ToString(),
            BanditBillDamage = Convert.ToInt32(dict["BanditBillDamage"]),
            BanditBillShootingDuration = Convert.ToInt32(dict["BanditBillShootingDuration"]),
        };
    }
}
