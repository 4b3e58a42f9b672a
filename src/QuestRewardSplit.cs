/*
 * Breaks a reward into rewards of one entry each, in the same kind order that SaveToString writes,
 * so each entry can be handed out alone.
 */
using System.Collections.Generic;

/// <summary>
/// Splits a resolved reward into one reward per part, one for each chest.
/// </summary>
public static class QuestRewardSplit
{
    public static List<QuestReward> Split(QuestReward reward)
    {
        var parts = new List<QuestReward>();
        foreach (var currency in reward.Currencies)
        {
            // Zero currency, XP and stamina amounts make no part, while each pack, item, buff, car
            // part and paint entry makes one whatever its amount; currency K 50, XP 10 and one
            // pack give three parts.
            if (currency.Value != 0)
                parts.Add(Part(r => r.Currencies[currency.Key] = currency.Value));
        }
        if (reward.XP != 0)
            parts.Add(Part(r => r.XP = reward.XP));
        if (reward.Stamina != 0)
            parts.Add(Part(r => r.Stamina = reward.Stamina));
        foreach (var pack in reward.Packs)
            parts.Add(Part(r => r.Packs.Add(pack.Key, pack.Value)));
        foreach (var item in reward.Items)
            parts.Add(Part(r => r.Items.Add(item.Key, item.Value)));
        foreach (var buff in reward.Buffs)
            parts.Add(Part(r => r.Buffs.Add(buff.Key, buff.Value)));
        foreach (var carPart in reward.CarParts)
            parts.Add(Part(r => r.CarParts.Add(carPart.Key, carPart.Value)));
        // RandomItems, RandomBuffs and RandomPaints make no part.
        foreach (var paint in reward.Paints)
            parts.Add(Part(r => r.Paints.Add(paint)));
        return parts;
    }

    private static QuestReward Part(System.Action<QuestReward> fill)
    {
        var part = new QuestReward();
        // fill runs at once on the new reward, so each lambda reads its own iteration's loop
        // value.
        fill(part);
        return part;
    }
}
