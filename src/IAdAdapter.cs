using System;

namespace SharedUtils
{
    /// <summary>
    /// An ads network as AdManager uses it: rewarded ads per zone.
    /// </summary>
    public interface IAdAdapter
    {
        event Action<AdManager.Zone> AdStarted;
        event Action<AdManager.Zone> RewardEarned;
        event Action<AdManager.Zone> AdFinished;
        event Action<IAdAdapter, bool, AdManager.Zone> AdAvailabilityChanged;

        void Init();

        void OnConfigLoaded();

        /// <summary>
        /// The zone of an ad whose reward was earned while nobody listened, or Zone.None.
        /// </summary>
        AdManager.Zone GetPendingRewardZone();

        void ShowAd(AdManager.Zone zone);
    }
}
