/*
 * Represents one configured discount entry: an ID, a weight, a duration, a cooldown and its
 * elements, all read from flat config keys. ParseTo builds the entry from the
 * discount_essence_{id}_ keys and appends it to the shared storage list. CreateSavingDiscount
 * draws one available element by weight, resolves it and wraps it with an end time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class DiscountSequenceItem : Discount.ISequenceItem
{
	public int ID { get; private set; }
	public int Weight { get; private set; }
	public TimeSpan OnCompleteCooldown { get; private set; }
	public TimeSpan Duration { get; private set; }
	public List<Discount.IElement> Elements { get; private set; }

	public bool IsAvailable
	{
		// An item counts as available if at least one of its elements is; an item with no
		// available element is skipped by every sequence.
		get { return Elements.Any(e => e.IsAvailable); }
	}

	public static void ParseTo(Dictionary<string, object> dict, int id, List<Discount.ISequenceItem> storage)
	{
		object rawDuration;
		if (!CommonReader.TryGetDictionaryValue(dict, $"discount_essence_{id}_duration", out rawDuration))
			throw new Exception("Failed to load duration of discount from config");

		object rawCooldown;
		if (!CommonReader.TryGetDictionaryValue(dict, $"discount_essence_{id}_cooldownOnComplete", out rawCooldown))
			throw new Exception("Failed to load cooldown of discount from config");

		object rawWeight;
		if (!CommonReader.TryGetDictionaryValue(dict, $"discount_essence_{id}_weight", out rawWeight))
			throw new Exception("Failed to load weight of discount from config");

		var duration = rawDuration.ToString();
		var cooldown = rawCooldown.ToString();
		var weight = rawWeight.ToString();

		var essence = new DiscountSequenceItem();
		essence.ID = id;
		essence.Weight = Convert.ToInt32(weight);
		essence.OnCompleteCooldown = TimeUtils.ParseInvariant(cooldown);
		essence.Duration = TimeUtils.ParseInvariant(duration);
		essence.Elements = new List<Discount.IElement>();

		// Element numbering starts at 1 and must have no gaps: with keys for elements 1, 2 and 4,
		// only 1 and 2 load, because the loop stops at the first missing type key.
		var elementId = 1;
		for (;;)
		{
			object rawType;
			var elementKey = $"discount_essence_{id}_element_{elementId}_type";
			if (!dict.TryGetValue(elementKey, out rawType))
				break;

			var type = rawType.ToString();
			var element = Discount.CreateElementByType((Discount.ElementType)Enum.Parse(typeof(Discount.ElementType), type));
			// An element that returns false (for example, one with an unknown bundle name) is
			// dropped, while a missing field still throws.
			if (element.ParseFromConfig(dict, id, elementId))
				essence.Elements.Add(element);

			elementId++;
		}

		// The duplicate check runs after parsing, so a duplicate ID still has its elements parsed
		// before the exception.
		if (storage.Any(c => c.ID == id))
			throw new Exception($"DiscountEssence detected id duplicate. Id: {id}");
		else if (essence.Elements.Count == 0)
			Debug.LogWarningFormat("DiscountEssence is empty. Id: {0}", id);
		else
			storage.Add(essence);
	}
		
	public Discount.ISavingDiscount CreateSavingDiscount(DateTime now)
	{
		var available = Elements.Where(c => c.IsAvailable).ToList();
		if (available.Count < 1)
			throw new Exception("Failed to create Discount.ISavingDiscount, because haven't available elements. ID: " + ID);

		var element =
			DropManager.GenerateDrop(
				available.Count,
				i => available[i],
				i => available[i].Weight);
		
		
		// Resolve may change shop state or pick a random target, so it runs only for the element
		// that was drawn.
		element.Resolve();

		Discount.ISavingDiscount discount = new DiscountSaving();
		discount.Element = element;
		// For example, if now is 12:00 and the duration is two hours, the expected end is 14:00.
		discount.ExpectedEnd = now + Duration;
		discount.OnCompleteCooldown = OnCompleteCooldown;
		discount.IsWatched = false;
		return discount;
	}

	public override string ToString()
	{
		var builder = new StringBuilder();
		builder.Append(this.GetType());
		builder.Append(" ID: ");
		builder.Append(ID);
		return builder.ToString();
	}
}
