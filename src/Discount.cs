/*
 * Defines the contracts of the discount system. A config loader builds a sequence of weighted
 * items. The sequence filters out items the manager has already shown and picks the next one. The
 * picked item creates a saved discount that wraps one resolved element; the saved discount applies
 * a percentage to prices and round-trips through JSON. The class also provides a logger that is
 * silent in production and a factory that maps element types to concrete classes.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class Discount
{
    public enum Sequence
    {
        None,
        Start,
        Random,
        ValuePack,
    }

    public enum ElementType
    {
        None,
        ShopBundle,
        CoinsUnit,
        ValuePack,
    }

    public interface IConfigLoader
    {
        ISequence Load(Dictionary<string, object> dict, Sequence sequenceType);
    }

    public interface ISequenceItem
    {
        int ID { get; }
        int Weight { get; }
        System.TimeSpan Duration { get; }
        System.TimeSpan OnCompleteCooldown { get; }
        List<IElement> Elements { get; }
        bool IsAvailable { get; }

        ISavingDiscount CreateSavingDiscount(System.DateTime now);
    }

    public interface ISequence
    {
        List<ISequenceItem> Discounts { get; }

        void Init(List<ISequenceItem> discounts);
        bool IsElementAvailable(ISequenceItem item, IManager controller);
        IEnumerable<ISequenceItem> FindAvailable(IManager controller);
        /// <summary>
        /// SelectNext is given the output of FindAvailable; the shown implementations either take
        /// the first item or draw one by weight.
        /// </summary>
        ISequenceItem SelectNext(IEnumerable<ISequenceItem> available);
    }

    public interface ISavingDiscount
    {
        IElement Element { get; set; }
        System.DateTime ExpectedEnd { get; set; }
        System.TimeSpan OnCompleteCooldown { get; set; }
        bool IsWatched { get; set; }

        JObject CreateJObject();
        void Load(JObject obj);
        int ApplyToPrice(int price);
    }

    public interface IElement
    {
        ElementType DiscountType { get; }
        int Weight { get; }
        int DiscountValue { get; }
        bool IsAvailable { get; }

        /// <summary>
        /// Resolve picks or activates the concrete target. It must run before Serialize on a
        /// coins-unit element, whose Serialize throws while its target is still None.
        /// </summary>
        void Resolve();
        bool ParseFromConfig(Dictionary<string, object> dict, int essenceId, int elementId);
        /// <summary>
        /// Load rebuilds an element from its serialized string and the stored discount value; the
        /// config weight is not restored.
        /// </summary>
        void Load(string content, int visualDiscount);

        string Serialize();
    }

    public interface IManager : SaveGame.ISaveable
    {
        event System.Action DiscountChanged;

        ISavingDiscount CurrentDiscount { get; }
        ISavingDiscount CurrentValuePack { get; }

        List<int> ShowedDiscountsIds_CurrentIteration { get; }
        List<int> ShowedDiscountsIds_All { get; }
        List<int> ShowedDiscountsIds_ValuePacks_CurrentIteration { get; }
        System.DateTime LastValuePackDiscountStarted { get; }
        string DiscountPercentText { get; }

        void Init();
        void ProcessDiscounts();
        void RemoveCurrentDiscount();
    }

    public Discount()
    {
    }

    public static void Log(string message)
    {
        // Production builds skip both the Unity console output and the debug-menu output.
        if (Game.IsProduction)
            return;

        var logMessage = $"Discount: {message}";
        Debug.Log(logMessage);

        // The debug-menu copy is written only while the local debug-discounts setting is on.
        if (Settings.Instance.LocalSave.IsDebugDiscounts)
            DebugMenuDiscounts.Log(logMessage);
    }

    public static IElement CreateElementByType(ElementType elementType)
    {
        switch (elementType)
        {
            case ElementType.CoinsUnit:
                return new DiscountCoinsUnit();

            case ElementType.ShopBundle:
                return new DiscountShopBundle();

            case ElementType.ValuePack:
                return new ValuePack();

            // None and unknown values throw, so saved or configured type names must be one of the
            // three concrete kinds.
            default:
                throw new System.Exception($"Invalid Discount.ElementType: {elementType}");
        }
    }
}
