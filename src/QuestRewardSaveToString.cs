/*
 * Turns a reward into one line of entries joined by "; ", in a fixed order: currencies, XP,
 * stamina, packs, items, buffs, car parts, paints, random items, then random buff and paint
 * counts. An empty reward gives an empty string.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Writes a reward in the text form that QuestReward.Parse reads.
/// </summary>
public static class QuestRewardSaveToString
{
    public static string SaveToString(QuestReward reward)
    {
        var entries = new List<string>();
        // Zero currencies, XP, stamina and random counts are left out, but pack, item, buff and
        // car part entries are written whatever their amount; one currency K of 50 plus XP 10
        // gives "K 50; XP 10".
        entries.AddRange(reward.Currencies.Where(c => c.Value != 0).Select(c => c.Key + " " + c.Value));
        if (reward.XP != 0)
            entries.Add("XP " + reward.XP);
        if (reward.Stamina != 0)
            entries.Add("Stamina " + reward.Stamina);
        entries.AddRange(reward.Packs.Select(p => "Pack " + p.Key + " " + p.Value));
        entries.AddRange(reward.Items.Select(i => "Item " + i.Key.Id + " " + i.Value));
        entries.AddRange(reward.Buffs.Select(b => "Buff " + b.Key + " " + b.Value));
        entries.AddRange(reward.CarParts.Select(c => "CarPart " + c.Key + " " + c.Value));
        entries.AddRange(reward.Paints.Select(p => "Paint " + p));
        entries.AddRange(reward.RandomItems.Select(r => r.ToString()));
        if (reward.RandomBuffs != 0)
            entries.Add("RandomBuffs " + reward.RandomBuffs);
        if (reward.RandomPaints != 0)
            entries.Add("RandomPaints " + reward.RandomPaints);
        return string.Join("; ", entries);
    }
}
