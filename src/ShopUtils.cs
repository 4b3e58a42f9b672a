using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class ShopUtils
{
    private static JObject data;
    private static ShopPacks coinPacksInfo;

    /// <summary>
    /// Coin packs sold for real money, shown while the premium currency is hidden.
    /// </summary>
    public static ShopPacks CoinPacksInfo
    {
        get
        {
            if (coinPacksInfo == null)
                coinPacksInfo = new ShopPacks(Data("CoinPacks"));
            return coinPacksInfo;
        }
    }

    /// <summary>
    /// A section of the shop's data, data/shop.json.
    /// </summary>
    public static JToken Data(string key)
    {
        if (data == null)
            data = JObject.Parse(Resources.Load<TextAsset>("data/shop").text);
        return data[key];
    }

    /// <summary>
    /// Store products, each with the reward it gives, in the order the shop shows them.
    /// </summary>
    public class ShopPacks
    {
        private readonly List<string> products;
        private readonly List<string> rewards;

        public ShopPacks(JToken packs)
        {
            products = packs.Select(p => (string)p["Product"]).ToList();
            rewards = packs.Select(p => (string)p["Reward"]).ToList();
        }

        public int ElementCount
        {
            get { return products.Count; }
        }

        public string GetProductId(int index)
        {
            return products[index];
        }

        public QuestReward GetRewardByIndex(int index)
        {
            return QuestReward.Parse(rewards[index]);
        }
    }
}
