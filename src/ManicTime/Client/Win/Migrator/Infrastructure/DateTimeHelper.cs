/*
 * Static helpers for comparing, formatting, parsing and bucketing DateTime and DateTimeOffset
 * values. The ToSqlString overloads and the two parse methods share one invariant-culture pattern,
 * so text written by one is read back by the other, with a general parse as fallback. Each
 * non-nullable overload casts to nullable and forwards, so the null check lives in one place. The
 * calendar helpers clip an interval to one day, list days in a range, and step back to the start
 * of a week, month or year.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ManicTime.Client.Win.Migrator.Infrastructure
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// K writes "Z" for UTC, an offset for local, and nothing for unspecified; FFFFFFF drops
        /// trailing zero digits, and the dot too when the fraction is zero.
        /// </summary>
        private const string SqlFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.FFFFFFFK";

        public static DateTime GetMinTime(DateTime time1, DateTime time2)
        {
            return time1 < time2 ? time1 : time2;
        }

        public static DateTime GetMaxTime(DateTime time1, DateTime time2)
        {
            return time1 > time2 ? time1 : time2;
        }

        public static DateTimeOffset CreateDateTimeOffset(DateTime localTime, DateTime utcTime)
        {
            // The offset is local minus UTC, so local 10:00 with UTC 08:00 gives +02:00.
            return new DateTimeOffset(localTime, localTime - utcTime);
        }

        public static string FormatIso8601(this DateTimeOffset time)
        {
            return time.ToString("o", CultureInfo.InvariantCulture);
        }

        public static string ToSqlString(this DateTime time)
        {
            return ((DateTime?) time).ToSqlString();
        }

        public static string ToSqlString(this DateTime? time)
        {
            if (time == null)
            {
                throw new ArgumentNullException("time");
            }

            return string.Format(CultureInfo.InvariantCulture, "{0:" + SqlFormat + "}", time);
        }

        public static string ToSqlString(this DateTimeOffset time)
        {
            return ((DateTimeOffset?) time).ToSqlString();
        }

        public static string ToSqlString(this DateTimeOffset? time)
        {
            if (time == null)
            {
                throw new ArgumentNullException("time");
            }

            return string.Format(CultureInfo.InvariantCulture, "{0:" + SqlFormat + "}", time);
        }

        public static DateTime ParseJsonDateTime(this string time)
        {
            DateTime result;
            // RoundtripKind sets Kind from the zone suffix; text the exact pattern rejects goes to
            // Parse, which throws if it cannot read it.
            return DateTime.TryParseExact(time, SqlFormat, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out result)
                ? result
                : DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public static DateTimeOffset ParseJsonDateTimeOffset(this string time)
        {
            DateTimeOffset result;
            return DateTimeOffset.TryParseExact(time, SqlFormat, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out result)
                ? result
                : DateTimeOffset.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public static TimeSpan GetDateDuration(this DateTime date, DateTime startTime, DateTime endTime)
        {
            // Clips [startTime, endTime] to the day holding date: for 5 Mar, with 4 Mar 22:00 to 5
            // Mar 03:00, start becomes 5 Mar 00:00 and the result is 3 hours; it is negative when
            // the interval misses the day.
            var from = date.Date;
            var start = from > startTime ? from : startTime;

            from = from.AddDays(1);
            var end = from < endTime ? from : endTime;

            return end - start;
        }

        public static IEnumerable<DateTime> GetDatesBetween(DateTime start, DateTime end, DayOfWeek[] daysOfWeek)
        {
            var date = start.Date;
            var endDate = end.Date;
            // The end date is excluded, so 1 Mar 15:00 to 3 Mar 09:00 yields 1 and 2 Mar; a null
            // daysOfWeek keeps every day.
            while (date < endDate)
            {
                if (daysOfWeek == null || daysOfWeek.Contains(date.DayOfWeek))
                    yield return date;

                date = date.AddDays(1);
            }
        }

        public static DateTime GetWeekFirstDate(this DateTime date, DayOfWeek firstDayOfWeek)
        {
            if (firstDayOfWeek == date.DayOfWeek)
            {
                return date.Date;
            }

            // Wednesday with Monday first steps back 2 days; Sunday with Monday first steps back 7
            // - 1 = 6.
            int daysBack = firstDayOfWeek < date.DayOfWeek
                ? (int) date.DayOfWeek - (int) firstDayOfWeek
                : 7 - ((int) firstDayOfWeek - (int) date.DayOfWeek);

            return date.AddDays(-daysBack).Date;
        }

        public static DateTime GetMonthFirstDate(this DateTime date)
        {
            // The result has Kind Unspecified and no time of day.
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTimeOffset GetMonthFirstDate(this DateTimeOffset date)
        {
            // Only Year and Month of the input are kept; its offset is replaced by the local
            // zone's offset at that month's first midnight.
            return new DateTime(date.Year, date.Month, 1).CreateDateTimeOffsetInLocalTimeZone();
        }

        public static DateTime GetYearFirstDate(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        /// <summary>
        /// The time read as local time, with the local zone's offset at that time.
        /// </summary>
        public static DateTimeOffset CreateDateTimeOffsetInLocalTimeZone(this DateTime localTime)
        {
            return new DateTimeOffset(localTime, TimeZoneInfo.Local.GetUtcOffset(localTime));
        }
    }
}
