/// <summary>
/// Quests outside the missions; the coins video quest counts the CoinsQuest ads watched for a reward.
/// </summary>
public class SpecialQuestManager
{
    private static SpecialQuestManager instance = new SpecialQuestManager();
    public static SpecialQuestManager Instance { get { return instance; } }

    public VideoQuest CoinsVideo { get; private set; }

    private SpecialQuestManager()
    {
        CoinsVideo = new VideoQuest(AdManager.Zone.CoinsQuest);
    }

    public void Init()
    {
        AdManager.Instance.RewardEarned += CoinsVideo.OnRewardEarned;
        AdManager.Instance.AdFinished += CoinsVideo.OnAdFinished;
    }

    public class VideoQuest
    {
        private readonly AdManager.Zone zone;
        private bool rewarded;

        public VideoQuest(AdManager.Zone zone)
        {
            this.zone = zone;
        }

        /// <summary>
        /// Rewards claimed one after another; an ad of the zone watched without a reward ends the
        /// row.
        /// </summary>
        public int RewardsClaimedInARow { get; private set; }

        public void OnRewardEarned(AdManager.Zone zone)
        {
            if (zone != this.zone)
                return;

            rewarded = true;
            RewardsClaimedInARow++;
        }

        public void OnAdFinished(AdManager.Zone zone)
        {
            if (zone != this.zone)
                return;

            if (!rewarded)
                RewardsClaimedInARow = 0;
            rewarded = false;
        }
    }
}
