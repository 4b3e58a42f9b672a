/*
 * Provides three sequence strategies over the same list of config-loaded items. Each strategy
 * drops items whose ID appears in one of the manager's shown lists, and items with no available
 * element. They differ in which list they check (current iteration, all time, or value packs in
 * the current iteration) and in whether they take the first remaining item or draw one by weight.
 * Init must run before FindAvailable, which otherwise meets a null list.
 */
using System;
using System.Collections.Generic;
using System.Linq;


public abstract class BaseDiscountSequence : Discount.ISequence
{
    protected BaseDiscountSequence()
    {
    }

    public List<Discount.ISequenceItem> Discounts { get; private set; }

    public void Init(List<Discount.ISequenceItem> discounts)
    {
        Discounts = discounts;
    }

    public IEnumerable<Discount.ISequenceItem> FindAvailable(Discount.IManager controller)
    {
        // The query is lazy, so the filter reads the manager's lists when the result is
        // enumerated, not when this method is called.
        return Discounts.Where(d => this.IsElementAvailable(d, controller));
    }

    public abstract bool IsElementAvailable(Discount.ISequenceItem item, Discount.IManager controller);

    /// <summary> Select discount who turn is comes. </summary>
    public abstract Discount.ISequenceItem SelectNext(IEnumerable<Discount.ISequenceItem> available);
}

public class DiscountSequenceRandom : BaseDiscountSequence
{
    public DiscountSequenceRandom()
    {
    }

    public override bool IsElementAvailable(Discount.ISequenceItem item, Discount.IManager controller)
    {
        if (controller.ShowedDiscountsIds_CurrentIteration.Contains(item.ID))
            return false;

        if (!item.IsAvailable)
            return false;

        return true;
    }

    public override Discount.ISequenceItem SelectNext(IEnumerable<Discount.ISequenceItem> available)
    {
        // The list is built once so the count and both index lambdas see the same snapshot.
        var availableList = available.ToList();
        
        // GenerateDrop receives the item count, an index-to-item accessor and an index-to-weight
        // accessor; the draw itself happens inside it.
        var selected =
            DropManager.GenerateDrop(
                availableList.Count,
                index => availableList[index],
                index => availableList[index].Weight);

        return selected;
    }
}

public class DiscountSequenceStart : BaseDiscountSequence
{
    public DiscountSequenceStart()
    {
    }

    public override bool IsElementAvailable(Discount.ISequenceItem item, Discount.IManager controller)
    {
        // Items in the all-time list never return, unlike the random sequence, which checks only
        // the current iteration.
        if (controller.ShowedDiscountsIds_All.Contains(item.ID))
            return false;

        if (!item.IsAvailable)
            return false;

        return true;
    }

    public override Discount.ISequenceItem SelectNext(IEnumerable<Discount.ISequenceItem> available)
    {
        // The order of the config ID list sets the priority. First throws on empty input, so at
        // least one item must be available.
        return available.First();
    }
}

public class DiscountSequenceValuePack : BaseDiscountSequence
{
    public DiscountSequenceValuePack()
    {
    }

    public override bool IsElementAvailable(Discount.ISequenceItem item, Discount.IManager controller)
    {
        if (controller.ShowedDiscountsIds_ValuePacks_CurrentIteration.Contains(item.ID))
            return false;

        if (!item.IsAvailable)
            return false;

        return true;
    }

    public override Discount.ISequenceItem SelectNext(IEnumerable<Discount.ISequenceItem> available)
    {
        var availableList = available.ToList();

        var selected =
            DropManager.GenerateDrop(
                availableList.Count,
                index => availableList[index],
                index => availableList[index].Weight);

        return selected;
    }
}
