/*
 * Builds discount sequences from a flat config dictionary. Each sequence type maps to a key that
 * holds space-separated item IDs. Each ID is turned into an item through
 * DiscountSequenceItem.ParseTo, and the resulting list is passed to the sequence's Init.
 */
using System;
using System.Collections.Generic;

public class DiscountsConfigLoader : Discount.IConfigLoader
{
    public DiscountsConfigLoader()
    {
    }

    public static string GetEssenceValue(Dictionary<string, object> dict, int essenceId, int elementId, string field)
    {
        // For example, essence 3, element 2 and field "discount" give the key
        // discount_essence_3_element_2_discount.
        string key = string.Format("discount_essence_{0}_element_{1}_{2}", essenceId, elementId, field);

        object val;
        if (!dict.TryGetValue(key, out val))
            throw new Exception("Not found key " + key + " at config");

        // Values come back as strings whatever their stored type, and callers convert them.
        return val.ToString();
    }

    public Discount.ISequence Load(Dictionary<string, object> dict, Discount.Sequence sequenceType)
    {
        switch (sequenceType)
        {
            case Discount.Sequence.Start:
                return LoadSequence(dict, "discount_startSequence", new DiscountSequenceStart());

            case Discount.Sequence.Random:
                return LoadSequence(dict, "discount_randomSequence", new DiscountSequenceRandom());

            case Discount.Sequence.ValuePack:
                return LoadSequence(dict, "discount_valuePackSequence", new DiscountSequenceValuePack());

            default:
                throw new Exception($"ConfigDiscountsLoader invalid type: {sequenceType}");
        }
    }

    private Discount.ISequence LoadSequence(Dictionary<string, object> dict, string sequenceKey, Discount.ISequence sequence)
    {
        var ids = ParseIds(dict, sequenceKey);
        // Sharing one storage list across the whole sequence lets ParseTo reject an ID that
        // appears twice in the list.
        List<Discount.ISequenceItem> storage = new List<Discount.ISequenceItem>();
        foreach (var id in ids)
            DiscountSequenceItem.ParseTo(dict, id, storage);

        sequence.Init(storage);
        return sequence;
    }

    private int[] ParseIds(Dictionary<string, object> dict, string key)
    {
        object rawVal;
        if (!dict.TryGetValue(key, out rawVal))
            throw new Exception("DiscountEssencesLoader: Failed to parse ids for " + key);

        var text = rawVal.ToString();
        // Empty entries are removed, so repeated spaces are tolerated: "1  2 5" gives [1, 2, 5],
        // and an empty string gives an empty sequence.
        var arr = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        var result = new int[arr.Length];
        for (int i = 0; i < result.Length; i++)
        {
            int id;
            // A token that is not an integer aborts the whole load rather than being skipped.
            if (!int.TryParse(arr[i], out id))
                throw new Exception("Failed to parse discount essence id: " + arr[i] + "; At " + text + "; Key: " + key);

            result[i] = id;
        }

        return result;
    }
}
