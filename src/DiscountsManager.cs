/*
 * Runs two independent timed-offer cycles, one for regular discounts and one for value packs, each
 * alternating between an active offer and a cooldown. LoadItems fills the three sequences from
 * config, and OnLoad restores the active offers, cooldown dates and shown-ID lists from the server
 * save, which OnSave writes back. ProcessDiscounts and ProcessValuePack are the ticks: each ends
 * an expired or unavailable offer, waits out the cooldown, then picks the next item from its
 * sequences. The shown-ID lists only exist after OnLoad, so processing refuses to run until the
 * save service reports it is loaded. DiscountChanged fires whenever an offer is created or
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SaveGame;

using UnityEngine;

public class DiscountsManager : CommonReader, Discount.IManager, ISaveable
{
    /// <summary>
    /// Created eagerly and reached only through Instance, since the constructor is private.
    /// </summary>
    static DiscountsManager instance = new DiscountsManager();

    /// <summary>
    /// Starts with an empty handler so DiscountChanged() can be invoked without a null check even
    /// when nothing is subscribed.
    /// </summary>
    public event Action DiscountChanged = () => { };

    DiscountsManager() : base ("discount_") { }

    public static DiscountsManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Every time comparison in the class goes through this property, so the debug override moves
    /// all discount timing at once; the override is honoured only when the build is not production.
    /// </summary>
    public DateTime Now
    {
        get
        {
            if (!Game.IsProduction && Settings.Instance.LocalSave.IsDebugDiscounts)
            {
                return Settings.Instance.LocalSave.DebugDiscountsTime;
            }

            return ConfigAndDateLoader.Instance.NTPBasedDate;
        }
    }

    /// <summary>
    /// Throws instead of returning an empty string when no discount is active; a DiscountValue of
    /// 30 yields "-30%".
    /// </summary>
    public string DiscountPercentText
    {
        get
        {
            if (CurrentDiscount == null)
            {
                throw new System.Exception("DiscountsManager.DiscountPercent requested then current discount is null");
            }

            return string.Format("-{0}%", CurrentDiscount.Element.DiscountValue);
        }
    }

    /// <summary>
    /// Like DiscountPercentText, this throws when there is no current value pack, so callers check
    /// CurrentValuePack first.
    /// </summary>
    public int ValuePackDiscountPercent
    {
        get
        {
            if (CurrentValuePack == null)
            {
                throw new System.Exception("DiscountsManager.ValuePackDiscountPercentText requested when current value pack is null");
            }

            return CurrentValuePack.Element.DiscountValue;
        }
    }

    /// <summary>
    /// Clamped to zero once the end has passed; for example, with ExpectedEnd at 12:00 and Now at
    /// 11:45 it returns 15 minutes, and at 12:05 it returns zero.
    /// </summary>
    public TimeSpan DiscountTimeleft
    {
        get
        {
            if (CurrentDiscount == null)
            {
                return TimeSpan.Zero;
            }

            DateTime expectedEnd = CurrentDiscount.ExpectedEnd;
            if (Now > expectedEnd)
            {
                return TimeSpan.Zero;
            }

            return expectedEnd - Now;
        }
    }

    /// <summary>
    /// Same clamping as DiscountTimeleft, applied to the value-pack offer.
    /// </summary>
    public TimeSpan ValuePackTimeLeft
    {
        get
        {
            if (CurrentValuePack == null)
            {
                return TimeSpan.Zero;
            }

            DateTime expectedEnd = CurrentValuePack.ExpectedEnd;
            if (Now > expectedEnd)
            {
                return TimeSpan.Zero;
            }

            return expectedEnd - Now;
        }
    }

    /// <summary>
    /// Created in Init; LoadItems dereferences it, so Init has to run before config is loaded.
    /// </summary>
    Discount.IConfigLoader ConfigLoader { get; set; }
    public Discount.ISequence SequenceStart { get; private set; }
    public Discount.ISequence SequenceRandom { get; private set; }
    public Discount.ISequence SequenceValuePacks { get; private set; }
    /// <summary>
    /// Can also hold a StubBundleDiscount set through SetupShopBundleDiscountForce, and that kind
    /// of discount is skipped by OnSave.
    /// </summary>
    public Discount.ISavingDiscount CurrentDiscount { get; private set; }
    public Discount.ISavingDiscount CurrentValuePack { get; private set; }
    /// <summary>
    /// IDs of discounts ever shown from either sequence; none of these lists is created before
    /// OnLoad.
    /// </summary>
    public List<int> ShowedDiscountsIds_All { get; private set; }
    /// <summary>
    /// IDs of random-sequence discounts shown in the current pass; ProcessDiscounts clears it once
    /// the random sequence has nothing available.
    /// </summary>
    public List<int> ShowedDiscountsIds_CurrentIteration { get; private set; }
    public List<int> ShowedDiscountsIds_ValuePacks_CurrentIteration { get; private set; }
    /// <summary>
    /// Time the current value pack started, compared with the shop's last purchase time; set to
    /// DateTime.MaxValue after a purchase skips an offer.
    /// </summary>
    public DateTime LastValuePackDiscountStarted { get; private set; }

    /// <summary>
    /// Null while a discount is active (CreateDiscount clears it), and set again when the discount
    /// is removed.
    /// </summary>
    public DateTime? CooldownCompleteDate { get; private set; }
    public DateTime? ValuePacksCooldownCompleteDate { get; private set; }

    /// <summary>
    /// Must run before LoadItems, otherwise ConfigLoader is still null.
    /// </summary>
    public void Init()
    {
        ConfigLoader = new DiscountsConfigLoader();
    }

    public override void ClearLoadedItems()
    {
        SequenceStart = null;
        SequenceRandom = null;
        SequenceValuePacks = null;
    }

    /// <summary>
    /// Loads all three sequences from the same dictionary and always reports success.
    /// </summary>
    public override bool LoadItems(Dictionary<string, object> dict)
    {
        SequenceStart = ConfigLoader.Load(dict, Discount.Sequence.Start);
        SequenceRandom = ConfigLoader.Load(dict, Discount.Sequence.Random);
        SequenceValuePacks = ConfigLoader.Load(dict, Discount.Sequence.ValuePack);

        Discount.Log("Config loaded");

        return true;
    }

    /// <summary>
    /// Resets all saved state so that values missing from the next save do not carry over from an
    /// earlier one.
    /// </summary>
    public void CleanupBeforeOnLoad()
    {
        CurrentDiscount = null;
        CurrentValuePack = null;
        ShowedDiscountsIds_All = null;
        ShowedDiscountsIds_CurrentIteration = null;
        CooldownCompleteDate = null;

        ShowedDiscountsIds_ValuePacks_CurrentIteration = null;
        ValuePacksCooldownCompleteDate = null;
    }

    /// <summary>
    /// Reads every value from the server loader; list entries that are missing default to empty
    /// arrays, so the lists are never left null after this runs.
    /// </summary>
    public void OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        DateTime cooldownCompleteDate;
        if (loaderServer.LoadItem("DiscountManager.CooldownCompleteDate", out cooldownCompleteDate, System.DateTime.MinValue))
        {
            Discount.Log("Loaded cooldown complete date");
            CooldownCompleteDate = cooldownCompleteDate;
        }

        DateTime valuePacksCooldownCompleteDate;
        if (loaderServer.LoadItem("DiscountManager.ValuePacksCooldownCompleteDate", out valuePacksCooldownCompleteDate, System.DateTime.MinValue))
        {
            Discount.Log("Loaded cooldown complete date");
            ValuePacksCooldownCompleteDate = valuePacksCooldownCompleteDate;
        }

        JObject currentDiscount;
        if (loaderServer.LoadItem("DiscountManager.CurrentDiscount", out currentDiscount, (JObject)null))
        {
            Discount.Log("Loaded CurrentDiscount");
            CurrentDiscount = new DiscountSaving(); 
            CurrentDiscount.Load(currentDiscount);
        }

        JObject currentValuePack;
        if (loaderServer.LoadItem("DiscountManager.CurrentValuePack", out currentValuePack, (JObject)null))
        {
            Discount.Log("Loaded CurrentValuePack");
            CurrentValuePack = new DiscountSaving();
            CurrentValuePack.Load(currentValuePack);
        }

        LastValuePackDiscountStarted = loaderServer.LoadItem("DiscountManager.LastValuePackDiscountStarted", System.DateTime.MinValue);

        JArray showedDiscountsIds_All = loaderServer.LoadItem("DiscountManager.ShowedDiscountsIds_All", new JArray());
        ShowedDiscountsIds_All = showedDiscountsIds_All.ToObject<List<int>>();

        JArray showedDiscountsIds_ValuePacks_CurrentIteration = loaderServer.LoadItem("DiscountManager.ShowedDiscountsIds_ValuePacks_CurrentIteration", new JArray());
        ShowedDiscountsIds_ValuePacks_CurrentIteration = showedDiscountsIds_ValuePacks_CurrentIteration.ToObject<List<int>>();

        JArray showedDiscountsIds_CurrentIteration = loaderServer.LoadItem("DiscountManager.ShowedDiscountsIds_CurrentIteration", new JArray());
        ShowedDiscountsIds_CurrentIteration = showedDiscountsIds_CurrentIteration.ToObject<List<int>>();

        // With no saved cooldown and no active discount, the cooldown is set to DateTime.MinValue,
        // so the first ProcessDiscounts sees it as complete and can pick an offer right away.
        if (!CooldownCompleteDate.HasValue && CurrentDiscount == null)
        {
            Discount.Log("Cooldown and current discount is null. Set cooldown complete as DateTime.MinValue");
            CooldownCompleteDate = DateTime.MinValue;
        }

        if (!ValuePacksCooldownCompleteDate.HasValue && CurrentValuePack == null)
        {
            Discount.Log("Cooldown and current valuePack is null. Set cooldown complete as DateTime.MinValue");
            ValuePacksCooldownCompleteDate = DateTime.MinValue;
        }

        Discount.Log("Save loaded");
    }

    /// <summary>
    /// Cooldown dates are written only when set, and an active offer only when it is a
    /// DiscountSaving, so forced stub discounts do not survive a save.
    /// </summary>
    public void OnSave(ISaver saverLocal, ISaver saverServer)
    {
        if (CooldownCompleteDate.HasValue)
        {
            saverServer.SaveItem("DiscountManager.CooldownCompleteDate", CooldownCompleteDate.Value);
        }

        if (ValuePacksCooldownCompleteDate.HasValue)
        {
            saverServer.SaveItem("DiscountManager.ValuePacksCooldownCompleteDate", ValuePacksCooldownCompleteDate.Value);
        }

        if (CurrentDiscount is DiscountSaving)
        {
            saverServer.SaveItem("DiscountManager.CurrentDiscount", CurrentDiscount.CreateJObject());
        }

        if (CurrentValuePack is DiscountSaving)
        {
            saverServer.SaveItem("DiscountManager.CurrentValuePack", CurrentValuePack.CreateJObject());
        }

        saverServer.SaveItem("DiscountManager.ShowedDiscountsIds_All", JArray.FromObject(ShowedDiscountsIds_All));
        saverServer.SaveItem("DiscountManager.ShowedDiscountsIds_CurrentIteration", JArray.FromObject(ShowedDiscountsIds_CurrentIteration));
        saverServer.SaveItem("DiscountManager.ShowedDiscountsIds_ValuePacks_CurrentIteration", JArray.FromObject(ShowedDiscountsIds_ValuePacks_CurrentIteration));
        saverServer.SaveItem("DiscountManager.LastValuePackDiscountStarted", LastValuePackDiscountStarted);
    }

    /// <summary>
    /// The order of checks matters: an active offer with time left stops processing, then the
    /// cooldown is checked, then the start sequence, then the random sequence, and last a single
    /// retry of the random sequence after its pass list has been reset.
    /// </summary>
    public void ProcessDiscounts()
    {
        if (!SaveGame.SaveGameService.Instance.IsLoaded)
        {
            throw new System.Exception("ProcessDiscounts(): save is not loaded");
        }

        Discount.Log("Processing discounts...");

        if (CurrentDiscount != null)
        {
            // An offer whose element is no longer available is dropped at the current time with no
            // extra cooldown.
            if (!CurrentDiscount.Element.IsAvailable)
            {
                Discount.Log("Cooldown is no longer available. Removing discount...");
                RemoveDiscountInternal(Now, System.TimeSpan.Zero);
            }
            else
            {
                bool hasTimeLeft = Now < CurrentDiscount.ExpectedEnd;
                if (hasTimeLeft)
                {
                    Discount.Log("Discount in proress. Processing discounts complete.");
                    return;
                }

                Discount.Log("Cooldown complete. Removing discount...");
                // Uses ExpectedEnd rather than Now as the cancel time, so the cooldown runs from
                // when the offer actually ended; an offer ending at 10:00 with a 6-hour cooldown,
                // checked at 13:00, finishes its cooldown at 16:00.
                RemoveDiscountInternal(CurrentDiscount.ExpectedEnd, CurrentDiscount.OnCompleteCooldown);
            }
        }

        // CooldownCompleteDate is nullable, and a lifted comparison against null yields false, so
        // a null date counts as cooldown still in progress.
        bool cooldownComplete = Now >= CooldownCompleteDate;
        if (!cooldownComplete)
        {
            Discount.Log("Cooldown in progress. Processing discounts complete.");
            return;
        }

        // FindAvailable receives this manager as Discount.IManager; a discount picked from the
        // start sequence is passed false, so it is recorded only in ShowedDiscountsIds_All.
        IEnumerable<Discount.ISequenceItem> availableStartDiscounts = SequenceStart.FindAvailable(this);
        if (availableStartDiscounts.Any())
        {
            Discount.ISequenceItem discountStart = SequenceStart.SelectNext(availableStartDiscounts);
            CreateDiscount(discountStart, false);

            Discount.Log("Selected discount from start sequence. Processing discounts complete.");
            return;
        }

        IEnumerable<Discount.ISequenceItem> availableRandomDiscounts = SequenceRandom.FindAvailable(this);
        if (availableRandomDiscounts.Any())
        {
            Discount.ISequenceItem discountRandom = SequenceRandom.SelectNext(availableRandomDiscounts);
            CreateDiscount(discountRandom, true);

            Discount.Log("Selected discount from random sequence. Processing discounts complete.");
            return;
        }

        // An empty pass list means clearing it cannot make anything new available, so the retry is
        // skipped.
        if (ShowedDiscountsIds_CurrentIteration.Count < 1)
        {
            Discount.Log("Nothing to show. ShowedDiscountsIds_CurrentIteration is empty. Processing discounts complete.");
            return;
        }

        Discount.Log("Nothing to show. Trying to begin new iteration...");
        // Starts a new pass over the random sequence, then looks for available items once more.
        ShowedDiscountsIds_CurrentIteration.Clear();
        availableRandomDiscounts = SequenceRandom.FindAvailable(this);
        if (availableRandomDiscounts.Any())
        {
            Discount.ISequenceItem discountRandom = SequenceRandom.SelectNext(availableRandomDiscounts);
            CreateDiscount(discountRandom, true);

            Discount.Log("Selected discount from random sequence. Processing discounts complete.");
            return;
        }

        Discount.Log("Nothing to show. Processing discounts complete.");
    }

    /// <summary>
    /// Follows the same flow as ProcessDiscounts, but with one sequence and a player-rank gate.
    /// </summary>
    public void ProcessValuePack()
    {
        if (!SaveGame.SaveGameService.Instance.IsLoaded)
        {
            throw new System.Exception("ProcessValuePack(): save is not loaded");
        }

        Discount.Log("Processing valuePacks...");

        // Below the minimum rank, both the offer and its cooldown are cleared without raising
        // DiscountChanged.
        if (RankStorage.Instance.PlayerLevel < WebConfigParams.Instance.ValuePacksMinRank)
        {
            CurrentValuePack = null;
            ValuePacksCooldownCompleteDate = null;

            Discount.Log("Too small player rank...");
            return;
        }

        if (CurrentValuePack != null)
        {
            if (!CurrentValuePack.Element.IsAvailable)
            {
                Discount.Log("Cooldown is no longer available. Removing discount...");
                RemoveValuePackInternal(Now, System.TimeSpan.Zero);
            }
            else
            {
                bool hasTimeLeft = Now < CurrentValuePack.ExpectedEnd;
                if (hasTimeLeft)
                {
                    Discount.Log("ValuePack in progress. Processing discounts complete.");
                    return;
                }

                Discount.Log("Cooldown complete. Removing valuePack...");
                RemoveValuePackInternal(CurrentValuePack.ExpectedEnd, CurrentValuePack.OnCompleteCooldown);
            }
        }      
        
        // A null ValuePacksCooldownCompleteDate makes this comparison false, just like the check
        // in ProcessDiscounts.
        bool cooldownComplete = Now >= ValuePacksCooldownCompleteDate;
        if (!cooldownComplete)
        {
            Discount.Log("Cooldown in progress. Processing valuePacks complete.");
            return;
        }
        
        IEnumerable<Discount.ISequenceItem> availableValuePacks = SequenceValuePacks.FindAvailable(this);
        if (availableValuePacks.Any())
        {
            Discount.ISequenceItem valuePack = SequenceValuePacks.SelectNext(availableValuePacks);
            CreateValuePackDiscount(valuePack);

            Discount.Log("Selected discount from valuePack sequence. Processing valuePacks complete.");
            return;
        }
        
        if (ShowedDiscountsIds_ValuePacks_CurrentIteration.Count < 1)
        {
            Discount.Log("Nothing to show. ShowedDiscountsIds_ValuePacks_CurrentIteration is empty. Processing discounts complete.");
            return;
        }
        
        // Resets the value-pack pass and retries once; if nothing is available after that, the
        // method ends without an offer.
        ShowedDiscountsIds_ValuePacks_CurrentIteration.Clear();
        availableValuePacks = SequenceValuePacks.FindAvailable(this);
        if (availableValuePacks.Any())
        {
            Discount.ISequenceItem valuePack = SequenceValuePacks.SelectNext(availableValuePacks);
            CreateValuePackDiscount(valuePack);

            Discount.Log("Selected discount from valuePack sequence. Processing valuePacks complete.");
            return;
        }
    }

    /// <summary>
    /// Replaces the current discount directly, skipping sequences, cooldowns, the shown lists and
    /// DiscountChanged.
    /// </summary>
    public void SetupShopBundleDiscountForce(Shop.ShopBundleType bundle, int discount)
    {
        CurrentDiscount = new StubBundleDiscount(bundle, discount);
    }

    /// <summary>
    /// A discount built in memory for one shop bundle; it is not a DiscountSaving, so OnSave does
    /// not store it.
    /// </summary>
    class StubBundleDiscount : Discount.ISavingDiscount
    {
        public StubBundleDiscount(Shop.ShopBundleType bundle, int discount)
        {
            Init();
            (Element as DiscountShopBundle).Load(bundle, discount);
        }

        public Discount.IElement Element { get; set; }
        public DateTime ExpectedEnd { get; set; }
        public TimeSpan OnCompleteCooldown { get; set; }
        public bool IsWatched { get; set; }

        /// <summary>
        /// Sets ExpectedEnd to the local clock rather than Now, so ProcessDiscounts will treat the
        /// discount as expired the next time it runs.
        /// </summary>
        void Init()
        {
            Element = new DiscountShopBundle();
            ExpectedEnd = DateTime.Now;
            OnCompleteCooldown = TimeSpan.Zero;
            IsWatched = false;
        }

        /// <summary>
        /// Stores only the bundle name and the discount value; Load reads these two keys back and
        /// rebuilds the element.
        /// </summary>
        public JObject CreateJObject()
        {
            JObject jObject = new JObject();
            jObject.Add("bundle", (Element as DiscountShopBundle).Bundle.ToString());
            jObject.Add("discount", Element.DiscountValue);
            return jObject;
        }

        public void Load(JObject obj)
        {
            string bundle = obj.Value<string>("bundle");
            int discount = obj.Value<int>("discount");

            Init();
            (Element as DiscountShopBundle).Load(bundle, discount);
        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public int ApplyToPrice(int price)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// If a purchase happened after the last value pack started, no offer is created: the cooldown
    /// restarts from Now and LastValuePackDiscountStarted becomes DateTime.MaxValue, so the next
    /// attempt is not skipped again.
    /// </summary>
    void CreateValuePackDiscount(Discount.ISequenceItem discount)
    {
        Discount.Log("Creating valuePack by: " + discount.ToString());

        // The skip path returns before DiscountChanged and does not add the ID to the current
        // pass.
        if (Shop.Instance.LastPurchaseDateTime > LastValuePackDiscountStarted)
        {
            LastValuePackDiscountStarted = DateTime.MaxValue;
            ValuePacksCooldownCompleteDate = Now + discount.OnCompleteCooldown;
            CurrentValuePack = null;
            return;
        }

        // Clearing the cooldown date marks a value pack as active until RemoveValuePackInternal
        // sets it again.
        CurrentValuePack = discount.CreateSavingDiscount(Now);
        LastValuePackDiscountStarted = Now;
        ValuePacksCooldownCompleteDate = null;

        if (!ShowedDiscountsIds_ValuePacks_CurrentIteration.Contains(discount.ID))
        {
            ShowedDiscountsIds_ValuePacks_CurrentIteration.Add(discount.ID);
        }

        DiscountChanged();
    }

    /// <summary>
    /// insertToCurrentIteration is true only for random-sequence picks; IDs are added only if
    /// absent, so each list holds an ID at most once.
    /// </summary>
    void CreateDiscount(Discount.ISequenceItem discount, bool insertToCurrentIteration)
    {
        Discount.Log("Creating discount by: " + discount.ToString());

        CurrentDiscount = discount.CreateSavingDiscount(Now);

        Discount.Log("Current discount expect end at: " + CurrentDiscount.ExpectedEnd.ToShortDateString() + " " + CurrentDiscount.ExpectedEnd.ToShortTimeString());
        // A null cooldown while a discount is active keeps the comparison in ProcessDiscounts
        // false if the discount is removed by other means.
        CooldownCompleteDate = null;

        if (!ShowedDiscountsIds_All.Contains(discount.ID))
        {
            ShowedDiscountsIds_All.Add(discount.ID);
        }

        if (insertToCurrentIteration)
        {
            if (!ShowedDiscountsIds_CurrentIteration.Contains(discount.ID))
            {
                ShowedDiscountsIds_CurrentIteration.Add(discount.ID);
            }
        }

        DiscountChanged();
    }

    /// <summary>
    /// Sets the cooldown end to cancelTime plus cooldown, clears the offer and notifies; throws if
    /// there is no offer.
    /// </summary>
    void RemoveValuePackInternal(DateTime cancelTime, TimeSpan cooldown)
    {
        if (CurrentValuePack == null)
        {
            throw new System.Exception("Failed to remove discount, because current discount is null");
        }

        ValuePacksCooldownCompleteDate = cancelTime + cooldown;
        Discount.Log("Removing valuePack: " + CurrentValuePack.Element.ToString() + "; Cooldown complete at: " + ValuePacksCooldownCompleteDate.Value.ToShortDateString() + " " + ValuePacksCooldownCompleteDate.Value.ToShortTimeString());
        CurrentValuePack = null;

        DiscountChanged();
    }

    /// <summary>
    /// The discount counterpart of RemoveValuePackInternal; the cooldown end is computed before the
    /// log line reads it.
    /// </summary>
    void RemoveDiscountInternal(DateTime cancelTime, TimeSpan cooldown)
    {
        if (CurrentDiscount == null)
        {
            throw new System.Exception("Failed to remove discount, because current discount is null");
        }

        CooldownCompleteDate = cancelTime + cooldown;
        Discount.Log("Removing discount: " + CurrentDiscount.Element.ToString() + "; Cooldown complete at: " + CooldownCompleteDate.Value.ToShortDateString() + " " + CooldownCompleteDate.Value.ToShortTimeString());
        CurrentDiscount = null;

        DiscountChanged();
    }

    /// <summary>
    /// A current value pack is required, because its OnCompleteCooldown is read before the internal
    /// null check; ProcessValuePack then runs right away, so a zero cooldown can start the next
    /// offer at once.
    /// </summary>
    public void RemoveCurrentValuePack()
    {
        Discount.Log("Requested valuePack remove");

        RemoveValuePackInternal(Now, CurrentValuePack.OnCompleteCooldown);
        ProcessValuePack();
    }

    /// <summary>
    /// A current discount is required, for the same reason as in RemoveCurrentValuePack;
    /// ProcessDiscounts runs straight after removal.
    /// </summary>
    public void RemoveCurrentDiscount()
    {
        Discount.Log("Requested discount remove");

        RemoveDiscountInternal(Now, CurrentDiscount.OnCompleteCooldown);
        ProcessDiscounts();
    }
}
