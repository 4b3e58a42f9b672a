using UnityEngine;

/// <summary>
/// Fills a shop card from its pack and buys the pack when the card's button is pressed.
/// </summary>
public class ShopCardRefresher : MonoBehaviour
{
    private ShopUtils.ShopPacks packs;
    private int index;

    public void Init(QuestRewardCard card, Sprite sprite, ShopUtils.ShopPacks packs, int index)
    {
        this.packs = packs;
        this.index = index;

        card.Image.sprite = sprite;
        card.Amount.text = QuestRewardSaveToString.SaveToString(packs.GetRewardByIndex(index));
    }


    public void Buy()
    {
        Shop.Instance.BuyPack(packs, index);
    }
}
