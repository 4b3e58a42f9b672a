/*
 * Counts collected items per item, adding one for each AddLoot call.
 */
using System.Collections.Generic;

public class WeeklyEventGotItemsCounter
{
    private Dictionary<CollectableItem, int> itemCounts = new Dictionary<CollectableItem, int>();

    public void AddLoot(CollectableItem item)
    {
        if (itemCounts.ContainsKey(item)) itemCounts[item]++;
        else itemCounts.Add(item, 1);
    }

    public Dictionary<CollectableItem, int> GetItems()
    {
        // Returns the live dictionary, so callers see later additions.
        return itemCounts;
    }
}
