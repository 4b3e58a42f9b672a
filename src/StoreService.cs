using System;
using System.Collections.Generic;
using UnityEngine;

namespace Billing
{
    /// <summary>
    /// In-app purchases through the platform's store.
    /// </summary>
    public class StoreService
    {
        private static StoreService instance = new StoreService();
        public static StoreService Instance { get { return instance; } }

        private readonly Dictionary<string, string> prices = new Dictionary<string, string>();

        /// <summary>
        /// The purchases that the store holds for this player.
        /// </summary>
        public int BoughtIAPCount
        {
            get { return AppStore.GetPurchases().Length; }
        }

        /// <summary>
        /// onFinished tells whether the product was paid for.
        /// </summary>
        public void Purchase(string productId, Action<bool> onFinished)
        {
            AppStore.Purchase(productId, paid =>
            {
                Debug.Log("StoreService: purchase " + productId + (paid ? " paid" : " not paid"));
                onFinished(paid);
            });
        }

        public void RequestPrices()
        {
            AppStore.FetchProducts(products =>
            {
                prices.Clear();
                foreach (KeyValuePair<string, string> product in products)
                    prices[product.Key] = product.Value;
                Debug.Log("StoreService: " + prices.Count + " prices");
            });
        }
    }
}
