// Stand-in for the platform's store (Google Play billing, the App Store): no products, and every
// purchase unpaid unless a test pays for it.
using System;
using System.Collections.Generic;

/// <summary>
/// Stands in for the platform's store (Google Play billing, the App Store): it lists no product,
/// and a purchase goes unpaid unless a test has paid for that product.
/// </summary>
public static class AppStore
{
    private static readonly Dictionary<string, string> products = new Dictionary<string, string>();
    private static readonly HashSet<string> paidByTest = new HashSet<string>();
    private static readonly List<string> purchases = new List<string>();

    /// <summary>
    /// The product ids and prices on sale.
    /// </summary>
    public static void FetchProducts(Action<Dictionary<string, string>> callback)
    {
        callback(new Dictionary<string, string>(products));
    }

    public static void Purchase(string productId, Action<bool> callback)
    {
        bool paid = paidByTest.Remove(productId);
        if (paid)
            purchases.Add(productId);
        callback(paid);
    }

    /// <summary>
    /// The ids of the products that this player has bought.
    /// </summary>
    public static string[] GetPurchases()
    {
        return purchases.ToArray();
    }

    /// <summary>
    /// A test pays for the next purchase of the product.
    /// </summary>
    public static void PayForTest(string productId)
    {
        paidByTest.Add(productId);
    }

    public static void ClearPurchases()
    {
        paidByTest.Clear();
        purchases.Clear();
    }
}
