/*
 * Holds the item catalogue, built once from the shop data when the singleton is created, and how
 * many of each item the player owns. Counts are keyed by the item object itself, since
 * AbstractItem does not override equality, so callers must pass objects from GetAbstractItem or
 * AllItems. The save writes the counts as one JSON object of id to count under a single server
 * key.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SaveGame;

/// <summary>
/// The items the player owns; the item list comes from data/shop.json ("Items").
/// </summary>
public class ItemStorage : ISaveable
{
    private static ItemStorage instance = new ItemStorage();
    public static ItemStorage Instance { get { return instance; } }

    private readonly List<AbstractItem> allItems;
    private Dictionary<AbstractItem, int> owned = new Dictionary<AbstractItem, int>();

    private ItemStorage()
    {
        allItems = ShopUtils.Data("Items").Select(i => new AbstractItem((string)i["Id"], (string)i["Rarity"])).ToList();
    }

    public IEnumerable<AbstractItem> AllItems
    {
        get { return allItems; }
    }

    /// <summary>
    /// The item with this id; an unknown id throws when mustExist, else gives null.
    /// </summary>
    public AbstractItem GetAbstractItem(string id, bool mustExist)
    {
        var item = allItems.FirstOrDefault(i => i.Id == id);
        if (item == null && mustExist)
            throw new KeyNotFoundException("Unknown item: " + id);
        return item;
    }

    public int GetCount(AbstractItem item)
    {
        int count;
        return owned.TryGetValue(item, out count) ? count : 0;
    }

    public void AddItem(AbstractItem item, int count)
    {
        // An item never owned starts from 0, e.g. adding 2 to an item held 3 times stores 5.
        owned[item] = GetCount(item) + count;
    }

    public void CleanupBeforeOnLoad()
    {
        owned = new Dictionary<AbstractItem, int>();
    }

    public void OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        JObject saved = loaderServer.LoadItem("ItemStorage.Items", new JObject());
        foreach (var pair in saved)
        {
            // Ids that are no longer in the catalogue are skipped rather than thrown on, so they
            // are not in owned and the next save drops them.
            var item = GetAbstractItem(pair.Key, false);
            if (item != null)
                owned[item] = (int)pair.Value;
        }
    }

    public void OnSave(ISaver saverLocal, ISaver saverServer)
    {
        var saved = new JObject();
        foreach (var pair in owned)
            saved[pair.Key.Id] = pair.Value;
        saverServer.SaveItem("ItemStorage.Items", saved);
    }

    public class AbstractItem
    {
        public AbstractItem(string id, string rarity)
        {
            Id = id;
            Rarity = rarity;
        }

        public string Id { get; private set; }
        public string Rarity { get; private set; }

        public override string ToString()
        {
            return Id;
        }
    }
}
