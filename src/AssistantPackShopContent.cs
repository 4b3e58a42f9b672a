using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A promo offer in the shop: the discounted bundle or the value pack, with its discount, time
/// left and buy button.
/// </summary>
public class AssistantPackShopContent : MonoBehaviour
{
    [SerializeField] private ContentType contentType;
    [SerializeField] private TextV2 discountText;
    [SerializeField] private TextV2 timeLeftText;
    [SerializeField] private Button buyButton;

    private bool IsValuePack
    {
        get { return contentType == ContentType.valuePack; }
    }

    private void Awake()
    {
        buyButton.onClick.AddListener(OnBuyClicked);
    }

    private void OnEnable()
    {
        discountText.text = IsValuePack
            ? string.Format("-{0}%", DiscountsManager.Instance.ValuePackDiscountPercent)
            : DiscountsManager.Instance.DiscountPercentText;
    }

    private void Update()
    {
        var timeLeft = IsValuePack ? DiscountsManager.Instance.ValuePackTimeLeft : DiscountsManager.Instance.DiscountTimeleft;
        string text = TimeUtils.GetFormatTimerTextHMS(timeLeft);
        if (timeLeftText.text != text)
            timeLeftText.text = text;
    }

    private void OnBuyClicked()
    {
        Shop.Instance.BuyBundle(IsValuePack ? Shop.Instance.ActiveValuePack : Shop.Instance.ActiveShopBundle);
    }

    /// <summary>
    /// The offer is going away: it takes no more purchases.
    /// </summary>
    public void PrepareToHide()
    {
        buyButton.interactable = false;
    }

    public enum ContentType
    {
        none,
        valuePack,
        coinsShopBundle,
        premShopBundle,
        starterPack,
        swatShopBundle,
        circusShopBundle,
        specopsShopBundle,
        heistShopBundle
    }

    [Serializable]
    public class ShopContent_relation
    {
        public ContentType ContentType;
        public AssistantPackShopContent Content;
    }
}
