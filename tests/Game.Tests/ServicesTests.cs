/*
 * Boots scenes from command-line style options and checks the services they start. These are the
 * save file and web config, random state kept out of the save, and achievements merged with
 * PlayGamesPlatform on sign-in. Also covered are ads driven through UnityAdsManager callbacks, the
 * break ad's conditions, the companion game deep link, mission rewards and DPI. StartAndLog
 * gathers each Unity log message into a list, and many assertions look for the line a service logs
 * when it refuses or calls a platform. Platforms switch through --platform or
 * Application.SetPlatform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Billing;
using Leaderboards;
using Newtonsoft.Json.Linq;
using Plugins;
using SaveGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ServicesTests
{
    private static List<string> StartAndLog(params string[] args)
    {
        var log = new List<string>();
        // Subscribed before Scenes.Start so that messages logged during start-up are in the list.
        Application.logMessageReceived += (text, stack, type) => log.Add(text);
        Scenes.Start(PlayerOptions.Parse(args));
        return log;
    }

    [Fact]
    public void StartUpLoadsTheSaveAndTheConfigAndSavesOnExit()
    {
        StartAndLog("Map");
        // The save file is deleted after loading, so the file read after Engine.Quit can only come
        // from the save on exit.
        File.Delete(SaveGameService.Instance.FilePath);

        Assert.True(SaveGameService.Instance.IsLoaded);
        Assert.True(ConfigAndDateLoader.Instance.IsLoaded);
        // The web config gives a 10-minute ad break cooldown and 1000 kills per weekly event, and
        // the NTP date is within a minute of UTC now.
        Assert.Equal(TimeSpan.FromMinutes(10), WebConfigParams.Instance.AdVictoryBreakCooldownMinutes);
        Assert.Equal(1000, WeeklyEventManager.Instance.EventData.KillsToComplete);
        Assert.InRange((ConfigAndDateLoader.Instance.NTPBasedDate - DateTime.UtcNow).TotalMinutes, -1, 1);

        Engine.Quit();
        JObject saved = JObject.Parse(File.ReadAllText(SaveGameService.Instance.FilePath));
        Assert.Equal(SaveGameService.Version, (int)saved["version"]);
        // The server section keeps one progress entry per Achievement value below Count, and local
        // settings sit under local.
        Assert.Equal((int)Achievement.Count, ((JArray)saved["server"]["achs.progress"]).Count);
        Assert.NotNull(saved["local"]["settings.local"]);
    }

    [Fact]
    public void RandomStateDoesNotSaveOnMonoAndLoadsFreshGeneratorsWhileTheRestIsSaved()
    {
        var log = StartAndLog("Map");

        // After a save and load round trip the log reports that DropManager was not saved, and the
        // roulette key is absent while achievement progress is there. The generator still draws
        // from 0 to 9 for bounds 0 and 10.
        SaveGameService.Instance.Save();
        SaveGameService.Instance.Load();

        JObject saved = JObject.Parse(File.ReadAllText(SaveGameService.Instance.FilePath));
        Assert.Contains(log, l => l.StartsWith("SaveGameService: DropManager was not saved"));
        Assert.Null(saved["server"]["DropManager.Random.Roulette"]);
        Assert.NotNull(saved["server"]["achs.progress"]);
        Assert.InRange(DropManager.Instance.RandomInt(0, 10, DropManager.RandomSeed.Roulette), 0, 9);
    }

    private static AchievementService SignedInAchievements(int[] localSteps, Dictionary<string, double> remote)
    {
        // Starts on Android signed out, so the service loads the local steps with no account. It
        // then signs in, reports the remote progress and authenticates again; the merge is checked
        // after that.
        StartAndLog("Map", "--platform", "android");
        PlayGamesPlatform.SignOut();
        LeaderboardService.Instance.Authenticate();
        var service = new AchievementService();
        service.Init();
        var local = new SaveData(null);
        local.SaveItem("achs.progress", new JArray(localSteps));
        service.OnLoad(null, local);

        PlayGamesPlatform.SignIn("p1", "Ann");
        PlayGamesPlatform.Authenticate(ok => { });
        foreach (var pair in remote)
            PlayGamesPlatform.ReportProgress(pair.Key, pair.Value, ok => { });
        LeaderboardService.Instance.Authenticate();
        return service;
    }

    /// <summary>
    /// Reads the service's steps back by saving it into an empty SaveData and parsing achs.progress
    /// as integers.
    /// </summary>
    private static int[] Steps(AchievementService service)
    {
        var saver = new SaveData(null);
        service.OnSave(null, saver);
        return saver.LoadItem("achs.progress", (JArray)null).Select(t => (int)t).ToArray();
    }

    private static Dictionary<string, double> Remote()
    {
        Dictionary<string, double> remote = null;
        // remote is set only if the callback has run by the time LoadAchievements returns;
        // otherwise null comes back.
        PlayGamesPlatform.LoadAchievements(list => remote = list);
        return remote;
    }

    [Fact]
    public void SignInMergesLocalAndRemoteProgress()
    {
        var local = new int[(int)Achievement.Count];
        // Locally Kill100Zombies has all 100 steps while remote has 99.95%, so the remote value
        // rises to 100. Remote Find20Items at 37.5% is 7.5 of 20 steps, which comes back locally
        // as 8, and the remote percentage stays at 37.5.
        local[(int)Achievement.Kill100Zombies] = 100;
        var service = SignedInAchievements(local, new Dictionary<string, double>
        {
            { "GOOGLE_ACH_ID_KILL_100_ZOMBIES", 99.95 },
            { "GOOGLE_ACH_ID_FIND_20_ITEMS", 37.5 },
        });

        Assert.Equal(100, Remote()["GOOGLE_ACH_ID_KILL_100_ZOMBIES"]);
        Assert.Equal(8, Steps(service)[(int)Achievement.Find20Items]);
        Assert.Equal(37.5, Remote()["GOOGLE_ACH_ID_FIND_20_ITEMS"]);
        PlayGamesPlatform.SignOut();
        LeaderboardService.Instance.Authenticate();
    }

    [Fact]
    public void BattleEventsPostProgressWhileSignedIn()
    {
        var service = SignedInAchievements(new int[(int)Achievement.Count], new Dictionary<string, double>());

        // Two barrel kills leave one step and a remote value of 100%. ResetAll then clears every
        // remote entry.
        Events.Instance.RaiseZombieKilledByBarrel();
        Events.Instance.RaiseZombieKilledByBarrel();

        Assert.Equal(1, Steps(service)[(int)Achievement.BarrelKill]);
        Assert.Equal(100, Remote()["GOOGLE_ACH_ID_BARREL_KILL"]);
        Assert.True(service.Show());
        service.ResetAll();
        Assert.Empty(Remote());
        PlayGamesPlatform.SignOut();
        LeaderboardService.Instance.Authenticate();
    }

    [Fact]
    public void SignedOutAchievementsRefusePostAllAndShow()
    {
        var log = StartAndLog("Map", "--platform", "ios");
        PlayGamesPlatform.SignOut();
        LeaderboardService.Instance.Authenticate();
        var service = new AchievementService();
        service.Init();

        // Signed out on iOS, posting logs the not-signed-in warning and Show returns false, yet
        // the local step is still counted.
        service.PostAll();
        service.Post(Achievement.UseXRay);

        Assert.Contains("WarningMessageManager: Not signed in", log);
        Assert.False(service.Show());
        Assert.Equal(1, Steps(service)[(int)Achievement.UseXRay]);
    }

    private static AdManager AndroidAds(List<AdManager.Zone> available)
    {
        StartAndLog("Map", "--platform", "android");
        var ads = new AdManager();
        ads.Init();
        // Subscribed before OnConfigLoaded so the availability raised by the config load is
        // caught.
        ads.AdAvailabilityChanged += (ok, zone) => { if (ok) available.Add(zone); };
        ads.OnConfigLoaded();
        return ads;
    }

    [Fact]
    public void ARewardedAdPassesOnTheFirstRewardAndEndsWithTheAudioBack()
    {
        var available = new List<AdManager.Zone>();
        var ads = AndroidAds(available);
        var events = new List<string>();
        ads.AdStarted += z => events.Add("start " + z);
        ads.RewardEarned += z => events.Add("reward " + z);
        ads.AdFinished += z => events.Add("end " + z);

        // The count equals Zone.Count, so the config load reported each zone available.
        Assert.Equal(AdManager.Zone.Count, (AdManager.Zone)available.Count);
        Assert.True(ads.ShowAd(AdManager.Zone.CoinsQuest));
        Assert.False(ads.IsAdAvailable(AdManager.Zone.CoinsQuest));
        // After the ad's length and a Finished callback, the list holds one start, one reward and
        // two ends. The reward is passed on once though the end is signalled twice, and the zone
        // is available again.
        InputLines.RunFrames(UnityEngine.Advertisements.Advertisement.AdLength + 0.5f);
        ads.UnityAdsManager.OnUnityAdsDidFinish("CoinsQuest", UnityEngine.Advertisements.ShowResult.Finished);

        Assert.Equal(new[] { "start CoinsQuest", "reward CoinsQuest", "end CoinsQuest", "end CoinsQuest" }, events);
        Assert.True(ads.IsAdAvailable(AdManager.Zone.CoinsQuest));
    }

    [Fact]
    public void AvailabilityEventsFollowChangesOnly()
    {
        var available = new List<AdManager.Zone>();
        var ads = AndroidAds(available);
        available.Clear();

        // Ready, start, two readies and a skipped finish give a single available event, so a
        // repeated ready with no change between raises nothing. A new AdManager starts with
        // Victory unavailable.
        ads.UnityAdsManager.OnUnityAdsReady("Victory");
        ads.UnityAdsManager.OnUnityAdsDidStart("Victory");
        ads.UnityAdsManager.OnUnityAdsReady("Victory");
        ads.UnityAdsManager.OnUnityAdsReady("Victory");
        ads.UnityAdsManager.OnUnityAdsDidFinish("Victory", UnityEngine.Advertisements.ShowResult.Skipped);

        Assert.Equal(AdManager.Zone.Victory, Assert.Single(available));
        Assert.False(new AdManager().IsAdAvailable(AdManager.Zone.Victory));
    }

    [Fact]
    public void TheBreakAdChecksItsSixConditionsInOrderThenPlaysBetweenBattleAndMap()
    {
        var log = StartAndLog("Map", "--platform", "android");
        AndroidAds(new List<AdManager.Zone>());
        AppStore.ClearPurchases();
        MissionsStorage.Instance.CleanupBeforeOnLoad();
        var breakAd = AdBreakManager.Instance;

        // CanShowAd stays false until the wins, the last played mission and cleared purchases are
        // in place. Each of the six refusal texts checked at the end must be logged along the way.
        Assert.False(breakAd.CanShowAd);
        MissionsStorage.Instance.AddMissionWin(1, 3, 100);
        Assert.False(breakAd.CanShowAd);
        MissionsStorage.Instance.LastPlayedMissionId = 1;
        Assert.False(breakAd.CanShowAd);
        MissionsStorage.Instance.AddMissionWin(1, 3, 100);
        AppStore.PayForTest("pack");
        StoreService.Instance.Purchase("pack", paid => Assert.True(paid));
        Assert.False(breakAd.CanShowAd);
        AppStore.ClearPurchases();
        Assert.True(breakAd.CanShowAd);

        // While and after the AdBreak scene plays the ad, CanShowAd stays false, and the game ends
        // back in the Map scene.
        SceneSwitcher.Instance.LoadScene("AdBreak", null, false);
        InputLines.RunFrames(1.5f);
        Assert.False(breakAd.CanShowAd);
        InputLines.RunFrames(UnityEngine.Advertisements.Advertisement.AdLength);
        Assert.False(breakAd.CanShowAd);

        Assert.Equal("Map", SceneManager.GetActiveScene().name);
        foreach (string refusal in new[] { "need more stars", "did not have 3 stars", "did not win", "has bought any IAP", "zone is unavailable", "on cooldown" })
            Assert.Contains(log, l => l.Contains(refusal));
    }

    [Fact]
    public void TheDeepLinkOpensTheCompanionGameOnMobilesOnly()
    {
        var log = StartAndLog("Map", "--platform", "ios");
        // On iOS the link can open only once the companion app is installed. On Android
        // CanOpenDeadahead is false, yet OpenDeadahead returns without throwing. On Linux it
        // throws.
        Assert.False(DeeplinksManager.Instance.CanOpenDeadahead);
        IOSNativePlugin.InstallApp("companion-da");
        Assert.True(DeeplinksManager.Instance.CanOpenDeadahead);
        DeeplinksManager.Instance.OpenDeadahead();
        IOSNativePlugin.UninstallApp("companion-da");

        Application.SetPlatform(RuntimePlatform.Android);
        Assert.False(DeeplinksManager.Instance.CanOpenDeadahead);
        DeeplinksManager.Instance.OpenDeadahead();

        Application.SetPlatform(RuntimePlatform.LinuxPlayer);
        Assert.False(DeeplinksManager.Instance.CanOpenDeadahead);
        Assert.Throws<Exception>(() => DeeplinksManager.Instance.OpenDeadahead());
        // The log holds the iOS openURL and the Android launch with the app identifier, and two
        // analytics lines for the three calls.
        Assert.Contains("iOS: openURL " + PlatformConstants.DeeplinkDA, log);
        Assert.Contains(log, l => l.Contains("LaunchDeadAhead(" + PlatformConstants.DeeplinkDA + ", " + Application.identifier + ")"));
        Assert.Equal(2, log.Count(l => l.StartsWith("Analytics: open_da")));
    }

    [Fact]
    public void MissionRewardsAndTheBanditCheckReadTheMissionData()
    {
        StartAndLog("Map");
        MissionInfo mission = MissionsStorage.Instance.GetMission(1);
        QuestReward first = mission.GetReward(true);
        QuestReward next = mission.GetReward(false);

        // Mission 1 pays 100 coins and 10 XP on the first win, and 30 coins and 5 XP after.
        Assert.Equal(new[] { 100, 10, 30, 5 }, new[] { first.Currencies[InGameCurrencies.Coins], first.XP, next.Currencies[InGameCurrencies.Coins], next.XP });
        Assert.False(mission.MainWaveHasBandits);
        Assert.True(MissionsStorage.Instance.GetMission(50).MainWaveHasBandits);
        MissionInfo eventMission = MissionsStorage.Instance.GetMission(190);
        Assert.False(eventMission.MainWaveHasBandits);
        string wave = eventMission.ZombieMainWave;
        // A main wave holding b_biker makes UpdateMainWaveHasBandits set the flag. The old wave
        // string is put back and the flag recomputed, so the stored mission is left as it was.
        eventMission.ZombieMainWave = "z_naked:3|b_biker:1";
        eventMission.UpdateMainWaveHasBandits();
        Assert.True(eventMission.MainWaveHasBandits);
        eventMission.ZombieMainWave = wave;
        eventMission.UpdateMainWaveHasBandits();
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, 0f, 326f)]
    [InlineData(RuntimePlatform.IPhonePlayer, 0f, 326f)]
    [InlineData(RuntimePlatform.LinuxPlayer, 0f, 96f)]
    [InlineData(RuntimePlatform.Android, 401f, 401f)]
    public void DpiIsTheScreensOrAPlatformFallback(RuntimePlatform platform, float screenDpi, float dpi)
    {
        // A screen DPI of 0 falls back to 326 on Android and iPhone and 96 on Linux, while a
        // nonzero DPI such as 401 is used as it is. The DPI is reset to 0 after.
        Application.SetPlatform(platform);
        Screen.SetDpi(screenDpi);
        Assert.Equal(dpi, DpiManager.DPI);
        Screen.SetDpi(0f);
    }
}
