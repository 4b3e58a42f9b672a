using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The trader at the top of the shop, with his sell menu for the player's items.
/// </summary>
public class TraderContent : MonoBehaviour
{
    [SerializeField] private GameObject sellMenu;
    [SerializeField] private Button openSellMenuButton;

    private bool showSellMenu;

    /// <summary>
    /// The trader has something to do when the player owns items to sell.
    /// </summary>
    public bool IsTraderActiveForAction
    {
        get { return ItemStorage.Instance.AllItems.Any(i => ItemStorage.Instance.GetCount(i) > 0); }
    }

    private void Awake()
    {
        openSellMenuButton.onClick.AddListener(OpenSellMenu);
    }

    public void Init(AssistantPackShopMenu menu, RawImage craftRewardFade, bool showSellMenu)
    {
        this.showSellMenu = showSellMenu;
    }

    public void OnShow()
    {
        sellMenu.SetActive(false);
    }

    public void OnShowCompleted()
    {
        if (showSellMenu)
            OpenSellMenu();
    }

    public void OnHide()
    {
        sellMenu.SetActive(false);
    }

    public void OpenSellMenu()
    {
        sellMenu.SetActive(true);
    }
}
