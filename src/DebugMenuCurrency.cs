/*
 * Shows and edits the player's balance of one in-game currency at a time. Awake restores the
 * chosen currency from the local save and wires the buttons. OnEnable subscribes to MoneyManager's
 * change event for every currency and OnDisable unsubscribes, so the count stays current while the
 * panel is visible. Each button handler changes the balance or the selection and then calls
 * Refresh, which redraws the name, amount and icon of the selected currency.
 */
using UnityEngine;
using UnityEngine.UI;


public class DebugMenuCurrency : MonoBehaviour
{
    [SerializeField] private Button currencyRemove;
    [SerializeField] private Button currencyAdd;
    [SerializeField] private Button currencyAddMany;
    [SerializeField] private Button currencySwitch;
    [SerializeField] private TextV2 currencySwitchLabel;
    [SerializeField] private TextV2 currencyCount;
    [SerializeField] private Image currencyImage;

    /// <summary>
    /// The currency every button acts on. Load sets it and OnSwitchClicked cycles it.
    /// </summary>
    private InGameCurrencies currentCurrency;

    private void Awake()
    {
        Load();
        // RepeatButton is added at runtime so that holding the button keeps raising Clicked with a
        // growing repeat count, which the handlers turn into larger steps.
        currencyAdd.gameObject.AddComponent<RepeatButton>().Clicked += OnButtonAddClicked;
        currencyRemove.gameObject.AddComponent<RepeatButton>().Clicked += OnButtonRemoveClicked;
        currencyAddMany.onClick.AddListener(OnButtonAddManyClicked);
        currencySwitch.onClick.AddListener(OnSwitchClicked);
    }
    private void OnEnable()
    {
        // Subscribes to every currency, not only the selected one, so switching currency needs no
        // new subscription.
        foreach (InGameCurrencies currency in MoneyManager.AllCurrencies)
        {
            MoneyManager.Instance.CurrencyChanged[currency] += OnCurrencyChanged;
        }
        Refresh();
    }

    private void OnDisable()
    {
        foreach (InGameCurrencies currency in MoneyManager.AllCurrencies)
        {
            MoneyManager.Instance.CurrencyChanged[currency] -= OnCurrencyChanged;
        }
    }

    /// <summary>
    /// The amounts are ignored because Refresh rereads the selected currency's balance itself.
    /// </summary>
    private void OnCurrencyChanged(int oldAmount, int newAmount)
    {
        Refresh();
    }

    /// <summary>
    /// Falls back to Coins when nothing is saved or when the saved text does not parse as an
    /// InGameCurrencies member, so a stale save still opens the menu.
    /// </summary>
    private void Load()
    {
        string currencyStr = Settings.Instance.LocalSave.LastDebugCurrencySelected;
        if (string.IsNullOrEmpty(currencyStr))
        {
            currentCurrency = InGameCurrencies.Coins;
        }
        else
        {
            try
            {
                currentCurrency = (InGameCurrencies)System.Enum.Parse(typeof(InGameCurrencies), currencyStr);
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning("Failed to parse currency: " + ex.Message + " ;currencyStr: " + currencyStr);
                currentCurrency = InGameCurrencies.Coins;
            }
        }
    }

    private void Refresh()
    {
        currencySwitchLabel.text = currentCurrency.ToString();
        currencyCount.text = MoneyManager.Instance.CurrencyAmount(currentCurrency).ToString();
        currencyImage.sprite = MenuManager.Instance.FlyingMoney.GetIcon_Currency(currentCurrency);
        // Resizes the image to the new sprite so each currency icon shows at its own pixel size.
        currencyImage.SetNativeSize();
    }

    private void OnButtonAddClicked(int repeatCount)
    {
        // The step size comes from RepeatButton.GetRepeatMultiplier, given the repeat count and
        // the values 10 and 20. Its exact curve is defined there.
        MoneyManager.Instance.AddCurrency(currentCurrency, RepeatButton.GetRepeatMultiplier(repeatCount, 10, 20));
        Refresh();
    }

    private void OnButtonRemoveClicked(int repeatCount)
    {
        // Clamped to the current balance so the removal never goes below zero. For example, with 7
        // coins and a step of 10, only 7 are removed.
        int count = System.Math.Min(MoneyManager.Instance.CurrencyAmount(currentCurrency), RepeatButton.GetRepeatMultiplier(repeatCount, 10, 20));
        MoneyManager.Instance.RemoveCurrency(currentCurrency, count);
        Refresh();
    }

    private void OnButtonAddManyClicked()
    {
        MoneyManager.Instance.AddCurrency(currentCurrency, 1000);
        Refresh();
    }

    private void OnSwitchClicked()
    {
        // Only enum values 0, 1 and 2 are reachable. For example, 2 + 1 = 3 wraps to 0.
        int id = (int)currentCurrency + 1;
        if (id >= 3)
        {
            id = 0;
        }
        currentCurrency = (InGameCurrencies)id;
        // Stored by name, which is the form Load parses back on the next Awake.
        Settings.Instance.LocalSave.LastDebugCurrencySelected = currentCurrency.ToString();
        Refresh();
    }
}
