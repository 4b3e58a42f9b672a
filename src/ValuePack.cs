/*
 * A discount element for a value pack, parsed like a shop bundle from a pack name, a percent and a
 * weight. It always reports itself available, and Resolve activates the shop's value pack offer.
 */
using System;
using System.Collections.Generic;

public class ValuePack : Discount.IElement
{
    public ValuePack()
    {
    }

    public Discount.ElementType DiscountType { get { return Discount.ElementType.ValuePack; } }

    public Shop.ShopBundleType Pack { get; private set; }
    public int Weight { get; private set; }
    public int DiscountValue { get; private set; }
    public bool IsAvailable { get { return true; } }

    /// <summary>
    /// Enum.Parse throws on an unknown saved pack name, whereas ParseFromConfig returns false for
    /// one.
    /// </summary>
    public void Load(string content, int visualDiscount)
    {
        // Weight is zeroed because it matters only when drawing from the config, not for a
        // restored discount.
        Weight = 0;
        DiscountValue = visualDiscount;
        Pack = (Shop.ShopBundleType) Enum.Parse(typeof(Shop.ShopBundleType), content);
    }

    public bool ParseFromConfig(Dictionary<string, object> dict, int essenceId, int elementId)
    {
        var bundleNameString = DiscountsConfigLoader.GetEssenceValue(dict, essenceId, elementId, "packName");
        var discountString = DiscountsConfigLoader.GetEssenceValue(dict, essenceId, elementId, "discount");
        var weightString = DiscountsConfigLoader.GetEssenceValue(dict, essenceId, elementId, "weight");

        Shop.ShopBundleType bundleName;
        try
        {
            bundleName = (Shop.ShopBundleType)Enum.Parse(typeof(Shop.ShopBundleType), bundleNameString);
        }
        catch (ArgumentException e)
        {
            UnityEngine.Debug.LogWarning($"{nameof(DiscountShopBundle)}.{nameof(ParseFromConfig)}: {e}");
            return false;
        }

        // Non-numeric discount or weight text throws here, after the pack name has already been
        // checked.
        var discount = Convert.ToInt32(discountString);
        var weight = Convert.ToInt32(weightString);

        Pack = bundleName;
        DiscountValue = discount;
        Weight = weight;

        return true;
    }

    public void Resolve()
    {
        // The stored Pack is not passed to the shop; it is kept only for Serialize and saved
        // state.
        Shop.Instance.ActivateValuePack();
    }

    public string Serialize()
    {
        return Pack.ToString();
    }
}
