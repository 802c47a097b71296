/*
 * Tests the projected server time against a weekly moment, where CounterName names the weekday and
 * Value gives the hour. Delta and Check build the same target time within the current
 * Sunday-to-Saturday week. Delta returns the seconds until that moment, and Check compares the
 * current time with it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DayOfWeekRequirement : Requirement
{
    /// <summary>
    /// Tick count of the Unix epoch; milliseconds times 10,000 plus this value gives DateTime
    /// ticks.
    /// </summary>
    public const double EPOCH_1970_1_1 = 621355968000000000L;

    public static double Delta(Requirement req)
    {
        Dictionary<String, int> days = new Dictionary<String, int>();
        days["Sunday"] = 0;
        days["Monday"] = 1;
        days["Tuesday"] = 2;
        days["Wednesday"] = 3;
        days["Thursday"] = 4;
        days["Friday"] = 5;
        days["Saturday"] = 6;

        // compute
        double now = ServiceLocator.time.projectedServerTimeInMilliseconds;
        // Now rounded down to the whole hour, so the target has no minutes or seconds: 14:37:12
        // becomes 14:00:00.
        double adjusted = Math.Floor(now / 3600000.0)*3600000.0;
        DateTime now_DT = new DateTime((long)((now * 10000) + EPOCH_1970_1_1));
        DateTime next_DT = new DateTime((long)((adjusted * 10000) + EPOCH_1970_1_1));
        // The target stays in the current week: on a Friday with "Monday" it moves back four days,
        // so Delta turns negative after the moment rather than wrapping to the next week. An
        // unknown day name throws.
        next_DT = next_DT.AddDays((days[req.CounterName] - (int)now_DT.DayOfWeek));
        next_DT = next_DT.AddHours(req.Value - now_DT.Hour);

        // delta
        return (next_DT - now_DT).TotalSeconds;
    }

    public static bool Check(Requirement req)
    {
        bool retVal = false;
        Dictionary<String, int> days = new Dictionary<String, int>();
        days["Sunday"] = 0;
        days["Monday"] = 1;
        days["Tuesday"] = 2;
        days["Wednesday"] = 3;
        days["Thursday"] = 4;
        days["Friday"] = 5;
        days["Saturday"] = 6;

        // compute
        double now = ServiceLocator.time.projectedServerTimeInMilliseconds;
        double adjusted = Math.Floor(now/3600000.0)*3600000.0;
        DateTime now_DT = new DateTime((long)((now * 10000) + EPOCH_1970_1_1));
        DateTime next_DT = new DateTime((long)((adjusted * 10000) + EPOCH_1970_1_1));
        next_DT = next_DT.AddDays((days[req.CounterName] - (int) now_DT.DayOfWeek));
        next_DT = next_DT.AddHours(req.Value - now_DT.Hour);

        // NOTE handle all the check types
        switch (req.CheckType)
        {
            case ">": retVal = now_DT > next_DT; break;
            case "<": retVal = now_DT < next_DT; break;
            case CHECK_TYPE_EQ: retVal = now_DT == next_DT; break;
            case CHECK_TYPE_GTE: retVal = now_DT >= next_DT; break;
            case CHECK_TYPE_LTE: retVal = now_DT <= next_DT; break;
        }
        return retVal;
    }

	public static bool CheckPossible(Requirement req)
	{
		return true;
	}

	public static string GetLocalizedString(Requirement req)
	{
        return JB.Loc("requirement_undefined");
	}
}
