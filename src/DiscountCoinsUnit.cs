/*
 * A discount element that targets one unit buyable for coins. The config supplies its percent and
 * weight. Resolve picks a random eligible unit when the discount starts, and that unit's enum name
 * is what gets saved and reloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class DiscountCoinsUnit : Discount.IElement
{
	public int DiscountValue { get; private set; }
	public int Weight { get; private set; }
	public CreatureTemplate.CreatureType Target { get; private set; }

	private const InGameCurrencies Currency = InGameCurrencies.Coins;

	public DiscountCoinsUnit()
	{
	}

	/// <summary>
	/// The list is queried again on every access, so availability follows the units manager's
	/// current state rather than a cached list.
	/// </summary>
	private IEnumerable<CreatureTemplate> AvailableTargets
	{
		get
		{
			return UnitsManager.Instance.UnitsCanBeBoughtForInGameCurrency
				.Where(c => UnitsManager.Instance.GetCreature(c.UnitId).BuyCondition
					.Currency == InGameCurrencies.Coins);
		}
	}

	public bool IsAvailable
	{
		get { return AvailableTargets.Any(); }
	}

	public Discount.ElementType DiscountType
	{
		get { return Discount.ElementType.CoinsUnit; }
	}

	public void Resolve()
	{
		var available = AvailableTargets.ToList();
		if (available.Count == 0)
			throw new Exception("Failed to apply DiscountElementCoinsOfferUnit: no available targets");

		// With int bounds the upper limit is excluded, so the index stays in 0..Count-1; for
		// example, three units yield 0, 1 or 2.
		var index = UnityEngine.Random.Range(0, available.Count);
		Target = available[index].UnitId;
	}

	bool Discount.IElement.ParseFromConfig(Dictionary<string, object> dict, int essenceId, int elementId)
	{
		var discountString = DiscountsConfigLoader.GetEssenceValue(dict, essenceId, elementId, "discount");
		var weightString   = DiscountsConfigLoader.GetEssenceValue(dict, essenceId, elementId, "weight");

		var discount       = Convert.ToInt32(discountString);
		var weight         = Convert.ToInt32(weightString);
		
		DiscountValue      = discount;
		Weight             = weight;
		// Target stays None until Resolve runs, so calling Serialize on a freshly parsed element
		// throws.
		Target             = CreatureTemplate.CreatureType.None;

		return true;
	}

	public void Load(string content, int discount)
	{
		DiscountValue = discount;
		// Weight is zeroed because it matters only when drawing from the config, not for a
		// restored discount.
		Weight = 0;
		// Enum.Parse throws if the saved name no longer matches a creature type.
		Target = (CreatureTemplate.CreatureType) Enum.Parse(typeof(CreatureTemplate.CreatureType), content);
	}

	public string Serialize()
	{
		if (Target == CreatureTemplate.CreatureType.None)
			throw new Exception("Failed to serialize DiscountElementCoinsOfferUnit. Target is None.");

		return Target.ToString();
	}

	public override string ToString()
	{
		var builder = new StringBuilder();
		builder.Append(DiscountType);
		builder.Append(" Target: ");
		builder.Append(Target.ToString());
		return builder.ToString();
	}
}
