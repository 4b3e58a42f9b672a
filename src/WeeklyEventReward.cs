/*
 * Pairs a parsed QuestReward with an inclusive position range parsed from text such as "1-3".
 * IsValueInRange then tells whether a given position earns that reward.
 */
using System;

public class WeeklyEventReward
{
    public QuestReward Reward { get; private set; }

    public Range PositionsForReward { get; private set; }

    public static WeeklyEventReward Parse(string range, string reward)
    {
        var weeklyEventReward = new WeeklyEventReward
        {
            PositionsForReward = WeeklyEventReward.Range.Parse(range),
            Reward = QuestReward.Parse(reward)
        };

        return weeklyEventReward;
    }

    public class Range
    {
        public int MinValue { get; private set; }
        public int MaxValue { get; private set; }

        public static Range Parse(string s)
        {
            Range range = new Range();

            // Empty pieces are dropped, so "-3" gives one piece and "1-3-5" gives three, and both
            // throw. Negative bounds cannot be written because '-' is the separator. Non-numeric
            // pieces throw in Convert.ToInt32.
            var splittedRange = s.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

            var length = splittedRange.Length;

            if (length != 2)
                throw new FormatException(string.Format("String: {0}", s));

            range.MinValue = Convert.ToInt32(splittedRange[0]);
            range.MaxValue = Convert.ToInt32(splittedRange[1]);

            return range;
        }

        public bool IsValueInRange(int value)
        {
            // Both ends are inclusive: range 1-3 accepts 1, 2 and 3. A MinValue above MaxValue
            // matches nothing.
            return MinValue <= value && value <= MaxValue;
        }
    }
}
