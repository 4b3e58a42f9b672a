/*
 * Keeps one int amount and one change callback per currency, all filled in the constructor so
 * dictionary lookups find every key. AddCurrency and RemoveCurrency check the amount and go
 * through SetAmount, which stores the new value and then calls that currency's callback with the
 * old and new amounts. Loading and cleanup write the amounts directly, so no callback fires for
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SaveGame;

/// <summary>
/// The player's currencies. CurrencyChanged[currency] gets the old and the new amount.
/// </summary>
public class MoneyManager : ISaveable
{
    // Set before the instance, which reads it.
    public static readonly List<InGameCurrencies> AllCurrencies =
        Enum.GetValues(typeof(InGameCurrencies)).Cast<InGameCurrencies>().ToList();

    private static MoneyManager instance = new MoneyManager();
    public static MoneyManager Instance { get { return instance; } }

    private Dictionary<InGameCurrencies, int> amounts = new Dictionary<InGameCurrencies, int>();
    private readonly List<InGameCurrencies> invisibleCurrencies;

    private MoneyManager()
    {
        // Each callback starts as a no-op, so SetAmount can call it without a null check; handlers
        // can be combined with +=.
        CurrencyChanged = new Dictionary<InGameCurrencies, Action<int, int>>();
        foreach (var currency in AllCurrencies)
        {
            amounts[currency] = 0;
            CurrencyChanged[currency] = (oldAmount, newAmount) => { };
        }
        // The shop data's entries must convert to InGameCurrencies, or construction throws.
        invisibleCurrencies = ShopUtils.Data("InvisibleCurrencies").ToObject<List<InGameCurrencies>>();
    }

    public Dictionary<InGameCurrencies, Action<int, int>> CurrencyChanged { get; private set; }

    public int CurrencyAmount(InGameCurrencies currency)
    {
        return amounts[currency];
    }

    /// <summary>
    /// A hidden currency is not shown to the player, and the shop sells the others instead.
    /// </summary>
    public bool IsCurrencyInvisible(InGameCurrencies currency)
    {
        return invisibleCurrencies.Contains(currency);
    }

    public void AddCurrency(InGameCurrencies currency, int amount)
    {
        // Zero is allowed and still fires the callback, with equal old and new amounts.
        if (amount < 0)
            throw new ArgumentOutOfRangeException("amount", "AddCurrency: amount < 0");
        SetAmount(currency, amounts[currency] + amount);
    }

    public void RemoveCurrency(InGameCurrencies currency, int amount)
    {
        // Taking more than is held throws before anything changes, e.g. 5 from 3; taking exactly
        // all of it leaves 0.
        if (amount < 0 || amount > amounts[currency])
            throw new ArgumentOutOfRangeException("amount", "RemoveCurrency: " + amount + " of " + amounts[currency] + " " + currency);
        SetAmount(currency, amounts[currency] - amount);
    }

    private void SetAmount(InGameCurrencies currency, int amount)
    {
        int old = amounts[currency];
        amounts[currency] = amount;
        // Runs after the store, so a handler that reads CurrencyAmount sees the new value.
        CurrencyChanged[currency](old, amount);
    }

    public void CleanupBeforeOnLoad()
    {
        // Resets to zero instead of clearing the dictionary, so CurrencyAmount keeps finding every
        // key.
        foreach (var currency in AllCurrencies)
            amounts[currency] = 0;
    }

    public void OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        foreach (var currency in AllCurrencies)
            amounts[currency] = loaderServer.LoadItem("MoneyManager." + currency, 0);
    }

    public void OnSave(ISaver saverLocal, ISaver saverServer)
    {
        foreach (var currency in AllCurrencies)
            saverServer.SaveItem("MoneyManager." + currency, amounts[currency]);
    }
}
