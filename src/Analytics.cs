/*
 * Builds one named analytics event for each game moment, attaches its parameters with chained Add
 * calls and sends it at once. The single instance is created with the class and reached through
 * Instance.
 */
using Core.Analytics;

/// <summary>
/// The game's analytics events.
/// </summary>
public class Analytics
{
    private static Analytics instance = new Analytics();
    public static Analytics Instance { get { return instance; } }

    public void BeginEventLevelAchieved(int missionId)
    {
        new AnalyticsEvent("level_begin").Add("mission", missionId).Send();
    }

    public void LogEventOpenDA()
    {
        new AnalyticsEvent("open_da").Send();
    }

    public void LogEventPVPBattle(PVPBattleSettings settings, int wins)
    {
        // Mode and league are read from the settings at the time of the call, so the event records
        // whatever they hold then.
        new AnalyticsEvent("pvp_battle").Add("mode", settings.CurrentMode).Add("league", settings.CurrentLeague).Add("wins", wins).Send();
    }

    public void LogEventVideoWatched(string adapter, string zone, bool rewarded, int rewardsInARow)
    {
        new AnalyticsEvent("video_watched").Add("adapter", adapter).Add("zone", zone).Add("rewarded", rewarded).Add("in_a_row", rewardsInARow).Send();
    }

    public void LogWatchOffer(Shop.ShopBundleType bundle)
    {
        new AnalyticsEvent("watch_offer").Add("bundle", bundle).Send();
    }
}
