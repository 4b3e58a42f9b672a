/*
 * Holds a reward as counts per currency, pack, item, buff and car part, plus paints, XP, stamina
 * and random parts. Parse builds one from text entry by entry. The + operator merges two into a
 * new reward. Resolve must run before Give, because Give throws while random parts remain. Resolve
 * rolls those random parts into concrete items, buffs and paints with the DropManager. Give then
 * passes each part to its manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A reward: currencies, XP, stamina, boxes, items, buffs, car parts and paints, and random parts
/// that Resolve turns into real ones. Its text form is entries separated by ';', each a kind and
/// its arguments: "Coins 100; XP 25; Pack LegBox 1; Item item_bread 1; RandomItems 1 CommonItem".
/// </summary>
public class QuestReward
{
    public QuestReward()
    {
        // Every currency is given a key holding 0, so the += in the + operator and in ParseEntry
        // never meets a missing key.
        Currencies = new Dictionary<InGameCurrencies, int>();
        foreach (InGameCurrencies currency in MoneyManager.AllCurrencies)
            Currencies[currency] = 0;
        Packs = new Dictionary<Shop.Box, int>();
        Items = new Dictionary<ItemStorage.AbstractItem, int>();
        Buffs = new Dictionary<BuffManager.Type, int>();
        CarParts = new Dictionary<CarPartId, int>();
        Paints = new List<PaintManager.Paint>();
        RandomItems = new List<RandomElement>();
    }

    public int XP { get; set; }
    public int Stamina { get; set; }
    public Dictionary<InGameCurrencies, int> Currencies { get; private set; }
    public Dictionary<Shop.Box, int> Packs { get; private set; }
    public Dictionary<ItemStorage.AbstractItem, int> Items { get; private set; }
    public Dictionary<BuffManager.Type, int> Buffs { get; private set; }
    public Dictionary<CarPartId, int> CarParts { get; private set; }
    public List<PaintManager.Paint> Paints { get; private set; }
    public List<RandomElement> RandomItems { get; private set; }
    public int RandomBuffs { get; set; }
    public int RandomPaints { get; set; }

    /// <summary>
    /// The first currency the reward holds (Coins when it holds none).
    /// </summary>
    public InGameCurrencies CurrencyType
    {
        // Takes the first entry with a nonzero amount in the dictionary's enumeration order,
        // negative amounts included. It falls back to Coins when every amount is 0.
        get { return Currencies.Where(c => c.Value != 0).Select(c => c.Key).DefaultIfEmpty(InGameCurrencies.Coins).First(); }
    }

    public int CurrencyAmount
    {
        // Gives 0 when the reward holds no currency, because the Coins key is always present.
        get { return Currencies[CurrencyType]; }
    }

    public QuestReward Clone()
    {
        // Adding to an empty reward gives fresh dictionaries and lists. The item keys and
        // RandomElement objects inside them are the same objects as in this reward.
        return new QuestReward() + this;
    }

    /// <summary>
    /// Rolls the random parts into real items, buffs and paints with the seed's generator;
    /// excludedItems are never picked.
    /// </summary>
    public void Resolve(DropManager.RandomSeed seed, ICollection<ItemStorage.AbstractItem> excludedItems)
    {
        foreach (var element in RandomItems)
        {
            // An item is a candidate when its rarity or its id equals one of the element's pool
            // names, and it is not excluded. A null excludedItems excludes nothing.
            var candidates = ItemStorage.Instance.AllItems
                .Where(i => element.Pools.Contains(i.Rarity) || element.Pools.Contains(i.Id))
                .Where(i => excludedItems == null || !excludedItems.Contains(i))
                .ToList();
            // Picks are made from the same list each time, so one item can be picked more than
            // once. Picking stops early when no candidate matched.
            for (int n = 0; n < element.Count && candidates.Count > 0; n++)
            {
                // Each candidate is passed with weight 1.
                var item = DropManager.Instance.GenerateBySeed(candidates.Count, i => candidates[i], i => 1, seed);
                Add(Items, item, 1);
            }
        }
        // Clearing the random parts lets Give run and keeps a second Resolve from rolling them
        // again.
        RandomItems.Clear();

        // BuffManager.Type.None is never rolled.
        var buffs = Enum.GetValues(typeof(BuffManager.Type)).Cast<BuffManager.Type>().Where(b => b != BuffManager.Type.None).ToList();
        for (int n = 0; n < RandomBuffs; n++)
            Add(Buffs, buffs[DropManager.Instance.RandomInt(0, buffs.Count, seed)], 1);
        RandomBuffs = 0;

        var paints = Enum.GetValues(typeof(PaintManager.Paint)).Cast<PaintManager.Paint>().ToList();
        for (int n = 0; n < RandomPaints; n++)
            Paints.Add(paints[DropManager.Instance.RandomInt(0, paints.Count, seed)]);
        RandomPaints = 0;
    }

    /// <summary>
    /// Hands the reward to the player's stores. Random parts must be resolved first. Stamina has
    /// no store in this code, so it is not handed on.
    /// </summary>
    public void Give()
    {
        // Give runs only after Resolve, or on a reward that never had random parts.
        if (RandomItems.Count > 0 || RandomBuffs > 0 || RandomPaints > 0)
            throw new InvalidOperationException("QuestReward.Give: resolve the random parts first");

        // Currencies with a zero or negative amount are skipped.
        foreach (var currency in Currencies.Where(c => c.Value > 0))
            MoneyManager.Instance.AddCurrency(currency.Key, currency.Value);
        if (XP > 0)
            RankStorage.Instance.AddXP(XP);
        foreach (var pack in Packs)
            Shop.Instance.AddAssistantPacks(pack.Key, pack.Value);
        foreach (var item in Items)
            ItemStorage.Instance.AddItem(item.Key, item.Value);
        foreach (var buff in Buffs)
            BuffManager.Instance.AddBuffToStorage(buff.Key, buff.Value);
        foreach (var part in CarParts)
        {
            // Each counted part becomes its own OwnedPart, off the car. "CarPart X 2" gives two
            // separate owned parts.
            for (int n = 0; n < part.Value; n++)
                CarPartsManager.Instance.AddOwnedPart(new OwnedPart(part.Key, OwnedPart.NoCar));
        }
        foreach (var paint in Paints)
            PaintManager.Instance.AddPaint(paint);
    }

    public static QuestReward operator +(QuestReward a, QuestReward b)
    {
        // Neither operand is changed. The sum is a new reward.
        var sum = new QuestReward();
        foreach (var r in new[] { a, b })
        {
            sum.XP += r.XP;
            sum.Stamina += r.Stamina;
            foreach (var c in r.Currencies)
                sum.Currencies[c.Key] += c.Value;
            foreach (var p in r.Packs)
                Add(sum.Packs, p.Key, p.Value);
            foreach (var i in r.Items)
                Add(sum.Items, i.Key, i.Value);
            foreach (var buff in r.Buffs)
                Add(sum.Buffs, buff.Key, buff.Value);
            foreach (var c in r.CarParts)
                Add(sum.CarParts, c.Key, c.Value);
            // Paints are concatenated, duplicates included. PaintManager.AddPaint drops repeats
            // when the reward is given.
            sum.Paints.AddRange(r.Paints);
            sum.RandomItems.AddRange(r.RandomItems);
            sum.RandomBuffs += r.RandomBuffs;
            sum.RandomPaints += r.RandomPaints;
        }
        return sum;
    }

    /// <summary>
    /// Null text gives null. A bad entry throws a FormatException, or, given onError, is reported
    /// there and skipped.
    /// </summary>
    public static QuestReward Parse(string text, Action<string> onError = null)
    {
        if (text == null)
            return null;

        var reward = new QuestReward();
        // Entries are split on ';' and empty ones are skipped, so a trailing ';' does no harm.
        foreach (var entry in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var parts = entry.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // An entry of only spaces splits into no words and is skipped.
            if (parts.Length == 0)
                continue;
            try
            {
                reward.ParseEntry(parts);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is KeyNotFoundException || e is OverflowException)
            {
                string message = "Failed to parse reward \"" + entry.Trim() + "\": " + e.Message;
                // Without onError, the first bad entry throws. With onError, "Coins 100; XP"
                // reports "XP" and still returns a reward holding the 100 coins.
                if (onError == null)
                    throw new FormatException(message, e);
                onError(message);
            }
        }
        return reward;
    }

    private void ParseEntry(string[] p)
    {
        InGameCurrencies currency;
        // Enum.TryParse also accepts a number, so IsDefined is needed to reject one that names no
        // currency. "Coins 100" adds 100 to Coins.
        if (Enum.TryParse(p[0], out currency) && Enum.IsDefined(typeof(InGameCurrencies), currency))
        {
            // int.Parse accepts a sign, so a negative amount subtracts.
            Currencies[currency] += int.Parse(p[1]);
            return;
        }

        // Kind names must match case exactly, and an unknown one throws the FormatException below.
        switch (p[0])
        {
            case "XP": XP += int.Parse(p[1]); break;
            case "Stamina": Stamina += int.Parse(p[1]); break;
            case "Pack": Add(Packs, ParseEnum<Shop.Box>(p[1]), int.Parse(p[2])); break;
            case "Item": Add(Items, ItemStorage.Instance.GetAbstractItem(p[1], true), int.Parse(p[2])); break;
            case "Buff": Add(Buffs, ParseEnum<BuffManager.Type>(p[1]), int.Parse(p[2])); break;
            case "CarPart": Add(CarParts, ParseEnum<CarPartId>(p[1]), int.Parse(p[2])); break;
            case "Paint": Paints.Add(ParseEnum<PaintManager.Paint>(p[1])); break;
            // The whole word array is passed, kind word included, because RandomElement.Parse
            // reads the count at index 1 and the pools from index 2.
            case "RandomItems": RandomItems.Add(RandomElement.Parse(p, RandomElement.Category.Item)); break;
            case "RandomBuffs": RandomBuffs += int.Parse(p[1]); break;
            case "RandomPaints": RandomPaints += int.Parse(p[1]); break;
            default: throw new FormatException("unknown reward kind " + p[0]);
        }
    }

    private static T ParseEnum<T>(string name)
    {
        // Enum.Parse matches names case-sensitively and throws ArgumentException on an unknown
        // name.
        return (T)Enum.Parse(typeof(T), name);
    }

    private static void Add<T>(Dictionary<T, int> dict, T key, int count)
    {
        int old;
        // A missing key leaves old at 0, so the first add simply stores count.
        dict.TryGetValue(key, out old);
        dict[key] = old + count;
    }

    /// <summary>
    /// "RandomItems COUNT POOL...": COUNT picks among the items whose rarity or id is a POOL.
    /// </summary>
    public class RandomElement
    {
        public enum Category
        {
            Item
        }

        public Category Kind { get; private set; }
        public int Count { get; private set; }
        public List<string> Pools { get; private set; }

        /// <summary>
        /// The words of the entry, given split or as one string.
        /// </summary>
        public static RandomElement Parse(string[] words, Category category)
        {
            // Joining and splitting again gives the same words whether the entry arrives as an
            // array or as one string. The first word is the kind, and it is not checked.
            var parts = string.Join(" ", words).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // "RandomItems 1" has no pool and throws. "RandomItems 1 CommonItem" gives Count 1 and
            // the pools [CommonItem].
            if (parts.Length < 3)
                throw new FormatException("a random element needs a count and a pool: " + string.Join(" ", words));

            return new RandomElement
            {
                Kind = category,
                Count = int.Parse(parts[1]),
                Pools = parts.Skip(2).ToList()
            };
        }

        public override string ToString()
        {
            // Writes the same word order that Parse reads, under the RandomItems kind word.
            return "RandomItems " + Count + " " + string.Join(" ", Pools);
        }
    }
}
