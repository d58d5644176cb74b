/*
 * Finds the local time zone's daylight-saving switch days. IsDaylightTransitionDate passes each
 * adjustment rule's start and end transitions to GetTransitionDate, which turns them into calendar
 * dates for the given year. The results are then compared with the day part of the date.
 */
namespace AldeVia.Models.Helpers
{
    public static class DateTimeExtensions
    {
        public static bool IsDaylightTransitionDate(this DateTime date)
        {
            foreach (TimeZoneInfo.AdjustmentRule adjustmentRule in TimeZoneInfo.Local.GetAdjustmentRules())
            {
                // True when the day equals either the start or the end transition. With no
                // adjustment rules the loop is skipped and the result is false.
                if (!(date.Date != DateTimeExtensions.GetTransitionDate(adjustmentRule.DaylightTransitionStart, date.Year)) || !(date.Date != DateTimeExtensions.GetTransitionDate(adjustmentRule.DaylightTransitionEnd, date.Year)))
                    return true;
            }
            return false;
        }

        public static DateTime GetTransitionDate(TimeZoneInfo.TransitionTime transitionTime, int year)
        {
            if (transitionTime.IsFixedDateRule)
                return new DateTime(year, transitionTime.Month, transitionTime.Day);
            // Week 5 means the last such weekday, so the search starts at the month's last day and
            // steps back.
            if (transitionTime.Week == 5)
            {
                DateTime transitionDate = new DateTime(year, transitionTime.Month, 1);
                transitionDate = transitionDate.AddMonths(1).AddDays(-1.0);
                while (transitionDate.DayOfWeek != transitionTime.DayOfWeek)
                    transitionDate = transitionDate.AddDays(-1.0);
                return transitionDate;
            }
            // Otherwise the search starts on the day before the 1st, and each pass steps forward
            // to the next matching weekday. For Week 2 Sunday in a month whose 1st is a Friday,
            // the passes stop on the 3rd and then on the 10th.
            DateTime transitionDate1 = new DateTime(year, transitionTime.Month, 1).AddDays(-1.0);
            for (int index = 0; index < transitionTime.Week; ++index)
            {
                for (transitionDate1 = transitionDate1.AddDays(1.0); transitionDate1.DayOfWeek != transitionTime.DayOfWeek; transitionDate1 = transitionDate1.AddDays(1.0))
                    ;
            }
            return transitionDate1;
        }
    }
}
