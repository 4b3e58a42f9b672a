/*
 * A discount element for one shop bundle, parsed from the config with a pack name, a percent and a
 * weight. It is available only when the bundle is not yet bought and its category matches whether
 * premium currency is visible. Resolve activates the bundle in the shop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;


public class DiscountShopBundle : Discount.IElement
{
	public int DiscountValue { get; private set; }
	public int Weight { get; private set; }
	public Shop.ShopBundleType Bundle { get; private set; }
	

	public bool IsAvailable
	{
		get
		{
			if (Shop.Instance.IsShopBundleBought(Bundle))
				return false;

			var category = Shop.GetShopBundleCategory(Bundle);
			// Random premium bundles need premium currency to be visible and random coin bundles
			// need it hidden; other categories pass this check.
			if (category == Shop.ShopBundleCategory.RandomPremBundle)
			{
				if (MoneyManager.Instance.IsCurrencyInvisible(InGameCurrencies.Prem))
					return false;
			}
			else if (category == Shop.ShopBundleCategory.RandomCoinsBundle)
			{
				if (!MoneyManager.Instance.IsCurrencyInvisible(InGameCurrencies.Prem))
					return false;
			}

			return true;
		}
	}

	public Discount.ElementType DiscountType
	{
		get { return Discount.ElementType.ShopBundle; }
	}

	public bool ParseFromConfig(Dictionary<string, object> dict, int essenceId, int elementId)
	{
		var bundleNameString = DiscountsConfigLoader.GetEssenceValue(dict, essenceId, elementId, "packName");
		var discountString   = DiscountsConfigLoader.GetEssenceValue(dict, essenceId, elementId, "discount");
		var weightString     = DiscountsConfigLoader.GetEssenceValue(dict, essenceId, elementId, "weight");

		Shop.ShopBundleType bundleName;
		// An unknown pack name logs a warning and returns false, so the item skips this element.
		// The discount and weight keys are read before this point, so if either is missing it
		// throws first.
		try
		{
			bundleName     = (Shop.ShopBundleType) Enum.Parse(typeof(Shop.ShopBundleType), bundleNameString);
		}
		catch (ArgumentException e)
		{
			Debug.LogWarning($"{nameof(DiscountShopBundle)}.{nameof(ParseFromConfig)}: {e}");
			return false;
		}

		// Non-numeric text makes Convert.ToInt32 throw, and nothing here catches it.
		var discount       = Convert.ToInt32(discountString);
		var weight         = Convert.ToInt32(weightString);
		
		Bundle             = bundleName;
		DiscountValue      = discount;
		Weight             = weight;

		return true;
	}

	public void Resolve()
	{
		Shop.Instance.ActivateBundle(Bundle);
	}

	public void Load(string content, int discount)
	{
		// Unlike ParseFromConfig, an unknown saved name throws here.
		var bundle = (Shop.ShopBundleType) Enum.Parse(typeof(Shop.ShopBundleType), content);
		Load(bundle, discount);
	}

	public void Load(Shop.ShopBundleType bundle, int discount)
	{
		Bundle = bundle;
		DiscountValue = discount;
		Weight = 0;
	}

	public string Serialize()
	{
		return Bundle.ToString();
	}

	public override string ToString()
	{
		var builder = new StringBuilder();
		builder.Append(DiscountType);
		builder.Append(" Bundle: ");
		builder.Append(Bundle.ToString());
		return builder.ToString();
	}
}
