/*
 * Buffers barricade level entries from config and, once ConfigAndDateLoader raises Loaded, hands
 * each to WeeklyEventManager.BarricadeLevels for parsing.
 */
using System.Collections.Generic;

    internal class WeeklyEventBarricadeLevelsDataReader : CommonReader
    {

        private static readonly WeeklyEventBarricadeLevelsDataReader instance = new WeeklyEventBarricadeLevelsDataReader();
        public static WeeklyEventBarricadeLevelsDataReader Instance { get { return instance; } }

        List<Dictionary<string, object>> hackLevelList = new List<Dictionary<string, object>>();

        public WeeklyEventBarricadeLevelsDataReader()
            : base("barricadeLevel_")
        {
            ConfigAndDateLoader.Instance.Loaded += Instance_Loaded;
        }

        void Instance_Loaded()
        {
            foreach (var item in hackLevelList)
            {
                WeeklyEventManager.BarricadeLevels.AddLevel(item);
            }
        }

        public override bool LoadItems(Dictionary<string, object> dict)
        {
            // Starting at -1 with a pre-increment reads keys "0", "1", and so on, and leaves count
            // equal to the number of entries found. For example, entries 0 to 2 end the loop at
            // count 3, returning true.
            var count = -1;
            while (true)
            {
                var entry = GetPrefixedValue(dict, (++count).ToString(), null, false) as Dictionary<string, object>;
                if (entry != null) 
                    hackLevelList.Add(entry);
                else
                    break;
            }

            return count != 0;
        }

        public override void ClearLoadedItems()
        {
            hackLevelList.Clear();
        }
    }
