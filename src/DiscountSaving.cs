/*
 * Holds the state of a running discount: the chosen element, its end time, its cooldown and a
 * viewed flag. It applies the element's percent to prices and converts to and from a JSON object
 * through a private data class.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class DiscountSaving : Discount.ISavingDiscount
{
    public DiscountSaving()
    {
    }

    public Discount.IElement Element { get; set; }
    public System.DateTime ExpectedEnd { get; set; }
    public System.TimeSpan OnCompleteCooldown { get; set; }
    public bool IsWatched { get; set; }

    public int ApplyToPrice(int price)
    {
        if (price < 0)
            throw new System.Exception($"Invalid {nameof(price)} detected while applying discount: {price}");

        // The result is DiscountValue percent of the price, rounded; for example, a value of 30 on
        // a price of 200 gives 60.
        var percent = Element.DiscountValue * 0.01f;
        return Mathf.RoundToInt(price*percent);
    }

    public JObject CreateJObject()
    {
        JsonData data = new JsonData
        {
            CurrentType = Element.DiscountType.ToString(),
            CurrentData = Element.Serialize(),
            ExpectedEnd = ExpectedEnd.Ticks,
            DiscountValue = Element.DiscountValue,
            OnCompleteCooldown = this.OnCompleteCooldown,
            IsViewed = this.IsWatched,
        };

        return JObject.FromObject(data);
    }

    public void Load(JObject obj)
    {
        JsonData data = obj.ToObject<JsonData>();
        // The element type is stored by enum name. Parsing throws on an unknown name, and the
        // factory throws on None.
        var element = Discount.CreateElementByType((Discount.ElementType) Enum.Parse(typeof(Discount.ElementType), data.CurrentType));
        // The saved discount value goes back to the element, whose Load sets its weight to zero.
        element.Load(data.CurrentData, data.DiscountValue);

        Element = element;
        ExpectedEnd = DateTime.FromBinary(data.ExpectedEnd);
        OnCompleteCooldown = data.OnCompleteCooldown;
        IsWatched = data.IsViewed;
    }

    /// <summary>
    /// The property names are the JSON field names, so renaming one stops existing saves from
    /// loading.
    /// </summary>
    private class JsonData
    {
        public JsonData()
        {
        }

        public string CurrentType { get; set; }
        public string CurrentData { get; set; }
        public long ExpectedEnd { get; set; }
        public int DiscountValue { get; set; }
        public TimeSpan OnCompleteCooldown { get; set; }
        public bool IsViewed { get; set; }
    }
}
