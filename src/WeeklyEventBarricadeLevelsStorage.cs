/*
 * Holds the parsed barricade levels and tracks the current 1-based level, along with how many
 * levels have already paid out in the current weekly event. AddLevel fills the list, and the
 * getters read the current level's data. NextLevel advances the level, raising
 * BarricadeLevelUpped.
 */
using System.Collections.Generic;

    public class WeeklyEventBarricadeLevelsStorage
    {
        public delegate void BarricadeLevelDelegate(int level);

        private List<WeeklyEventBarricadeLevel> levels;
        private int currentLevel = 1;

        public WeeklyEventBarricadeLevelsStorage()
        {
            this.levels = new List<WeeklyEventBarricadeLevel>();
        }

        public event BarricadeLevelDelegate BarricadeLevelUpped = delegate { };

        public int CurrentLevel
        {
            get { return this.currentLevel; }
            private set
            {
                this.currentLevel = value;
                this.BarricadeLevelUpped(this.currentLevel);
            }
        }

        public void ResetLevel()
        {
            // Sets the field directly, so a reset raises no BarricadeLevelUpped.
            this.currentLevel = 1;
        }

        public string GetReward()
        {
            // A new event id restarts the paid-level count at zero.
            if (WeeklyEventManager.Instance.EventData.CurrentEventId != WeeklyEventManager.Instance.BarricadeLevelsPassedEventId)
            {
                WeeklyEventManager.Instance.BarricadeLevelsPassedEventId = WeeklyEventManager.Instance.EventData.CurrentEventId;
                WeeklyEventManager.Instance.BarricadeLevelsPassed = 0;
            }
            // Example: with 5 levels and 2 already passed, level 3 yields its reward, while level
            // 2 or level 6 yields null.
            return currentLevel > WeeklyEventManager.Instance.BarricadeLevelsPassed && currentLevel <= levels.Count ? GetCurrentLevelData().Reward : null;
        }

        public void NextLevel()
        {
            // The passed count only grows when advancing from a level beyond it, so replaying an
            // earlier level adds nothing.
            if (currentLevel > WeeklyEventManager.Instance.BarricadeLevelsPassed)
            {
                WeeklyEventManager.Instance.BarricadeLevelsPassed++;
            }
            this.CurrentLevel++;
        }

        private WeeklyEventBarricadeLevel GetCurrentLevelData()
        {
            // currentLevel starts at 1, so level 1 is the first entry; levels past the end reuse
            // the last entry. With no levels this throws.
            return this.levels[this.currentLevel >= this.levels.Count ? this.levels.Count - 1 : this.currentLevel - 1];
        }

        public string GetWave()
        {
            return this.GetCurrentLevelData().Wave;
        }

        public int GetBillCooldown()
        {
            return this.GetCurrentLevelData().BanditBillCooldown;
        }
        public int GetBillDamage()
        {
            return this.GetCurrentLevelData().BanditBillDamage;
        }
        public int GetBillShootingDuration()
        {
            return this.GetCurrentLevelData().BanditBillShootingDuration;
        }

        public void AddLevel(Dictionary<string, object> levelEntry)
        {
            this.levels.Add(WeeklyEventBarricadeLevel.Parse(levelEntry));
        }

        public int GetBarricadeHP()
        {
            return this.GetCurrentLevelData().BaseHP;
        }
    }
