/*
 * Collects per-event-type rewards keyed by cumulative kill count and grants those whose thresholds
 * a battle crosses. LoadItems buffers raw config entries in hackList. The rewards table is only
 * filled from them when ConfigAndDateLoader raises Loaded; the single static instance's
 * constructor makes both subscriptions. After an event battle ends, this battle's kills are added
 * to the stored total. Each crossed threshold either unlocks the event unit or is merged into one
 * pending reward, which PreparedReward hands out once.
 */
using System;
using System.Collections.Generic;

    public class PersonalWeeklyEventRewardsMgr : CommonReader
    {
        public Dictionary<WeeklyEventManager.EventTypes, Dictionary<int, QuestReward>> Rewards { get { return rewards; } }
        /// <summary>
        /// Reading this clears the pending reward, so a second read returns null until another
        /// battle adds to it.
        /// </summary>
        public QuestReward PreparedReward
        {
            get
            {
                var curr = preparedReward;
                preparedReward = null;
                return curr;
            }
        }
        private static readonly PersonalWeeklyEventRewardsMgr instance = new PersonalWeeklyEventRewardsMgr();
        public static PersonalWeeklyEventRewardsMgr Instance { get { return instance; } }

        private Dictionary<WeeklyEventManager.EventTypes, Dictionary<int, QuestReward>> rewards = new Dictionary<WeeklyEventManager.EventTypes, Dictionary<int, QuestReward>>();
        private List<Dictionary<string, object>> hackList = new List<Dictionary<string, object>>();
        private QuestReward preparedReward = null;

        private PersonalWeeklyEventRewardsMgr(): base("personalWeeklyEventRewards_")
        {
            // One empty table per event type exists from the start, so indexing rewards by any
            // type never misses.
            foreach (WeeklyEventManager.EventTypes type in Enum.GetValues(typeof(WeeklyEventManager.EventTypes)))
            {
                rewards.Add(type, new Dictionary<int, QuestReward>());
            }

            ConfigAndDateLoader.Instance.Loaded += OnConfigAndDataLoaded;
            Events.Instance.BattleStart += OnBattleStarted;
        }

        private void OnBattleStarted(int missionId)
        {
            // Only event missions outside the Xmas window arm the battle-end handler.
            if (MissionsStorage.Instance.GetMission(missionId).IsEvent && !WeeklyEventManager.Instance.ItsTimeToXmas())
                GameController.Instance.BattleEnded += OnBattleEnded;
        }

        private void OnBattleEnded()
        {
            // Unsubscribing first makes the handler run once per armed battle.
            GameController.Instance.BattleEnded -= OnBattleEnded;
            UpdateResult();
        }

        private void UpdateResult()
        {
            // Example: a stored total of 10 and 5 kills this battle checks thresholds 11 through
            // 15, so each threshold is granted only once across battles.
            var startCount = WeeklyEventManager.Instance.StartMe.Total ?? 0;
            var endCount = startCount + MenuManager.Instance.ZombiesCounter.ZombiesKilled;

            for (int i = startCount + 1; i <= endCount; i++)
            {
                QuestReward reward;
                if (rewards[WeeklyEventManager.Instance.EventData.EventType].TryGetValue(i, out reward))
                {
                    // A reward whose coin amount is exactly 1 unlocks the event unit rather than
                    // being accumulated.
                    if (reward.Currencies[InGameCurrencies.Coins] == 1)
                    {
                        WeeklyEventManager.Instance.EventUnitLocked = false;
                        UnitsManager.Instance.SetUnitBought(CreatureTemplate.CreatureType.h_berserker, true, UnitsManager.UnitBuyMethod.WeeklyEvent);
                    }
                    else
                        preparedReward = preparedReward == null ? reward : preparedReward + reward;
                }
            }
        }

        private void OnConfigAndDataLoaded()
        {
            foreach (var dict in hackList)
            {
                foreach (WeeklyEventManager.EventTypes type in Enum.GetValues(typeof(WeeklyEventManager.EventTypes)))
                {
                    // Each buffered entry carries one column per event type name plus a
                    // KillsForGetting threshold. A "-" cell means no reward for that type, and a
                    // repeated threshold within one type makes Dictionary.Add throw.
                    var str = dict[type.ToString()].ToString();
                    if ("-".Equals(str)) continue;
                    rewards[type].Add(Convert.ToInt32(dict["KillsForGetting"]), QuestReward.Parse(str));
                }
            }

            hackList.Clear();
        }

        public override bool LoadItems(Dictionary<string, object> dict)
        {
            var count = 0;
            while (true)
            {
                // Entries are read under keys "0", "1", and so on, and reading stops at the first
                // missing index, so entries after a gap are ignored.
                var entry = (Dictionary<string, object>)GetPrefixedValue(dict, count.ToString(), null, false);
                if (entry != null)
                {
                    hackList.Add(entry);
                    count++;
                } else
                    break;
            }

            return count > 0;
        }

        public override void ClearLoadedItems()
        {
            hackList.Clear();
        }
    }
