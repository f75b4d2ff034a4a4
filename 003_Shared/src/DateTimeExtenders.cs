using System;
using System.Globalization;
using System.Linq;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Diagnostics.Contracts;

namespace Shared
{
    /// <summary>
    /// Implements extentions to DateTime and TimeSpan types
    /// </summary>
    public static class DateTimeExtenders
    {
        /// <summary>
        /// Implements week day number indepently from a regional settings
        /// </summary>
        /// <param name="d">DateTime value</param>
        /// <returns>0 = Monday, 1 = Tuesday, 2 = Wednesday, 3 = Thursday, 4 = Friday, 5 = Saturday, 6 = Sunday</returns>
        public static int GetDayOfWeek(this DateTime d)
        {
            // DayOfWeek numbers Sunday as 0, so the cases are listed one by one to make Monday 0
            // and Sunday 6 under any culture. The default arm is reached only by an int cast to
            // DayOfWeek outside its defined values.
            return d.DayOfWeek switch
            {
                DayOfWeek.Monday => 0,
                DayOfWeek.Tuesday => 1,
                DayOfWeek.Wednesday => 2,
                DayOfWeek.Thursday => 3,
                DayOfWeek.Friday => 4,
                DayOfWeek.Saturday => 5,
                DayOfWeek.Sunday => 6,
                _ => throw new ArgumentOutOfRangeException(),
            };
        }

        /// <summary>
        /// Converts DateTime to a UNIX timestamp
        /// </summary>
        /// <param name="dt">A target</param>
        /// <returns>Resulting timestamp</returns>
        public static long ToUnixTime(this DateTime dt) => (long)(dt - DateTime.UnixEpoch).TotalSeconds;

        /// <summary>
        /// Converts UNIX timestamp to a DateTime
        /// </summary>
        /// <param name="value">UNIX timestamp</param>
        /// <returns>Corresponding DateTime</returns>
        public static DateTime FromUnixTime(this long value) => DateTime.UnixEpoch.AddSeconds(value);

        /// <summary>
        /// Returns a first day of the week (Midnight, Monday)
        /// </summary>
        /// <param name="dt">DateTime value</param>
        /// <returns>Beginning of the week</returns>
        public static DateTime StartOfWeek(this DateTime dt)
        {
            // Steps back 0 to 6 days from midnight, so a Wednesday (2) lands on the Monday two
            // days earlier at 00:00, with Kind kept.
            return dt.Date.AddDays(-dt.GetDayOfWeek());
        }

        /// <summary>
        /// Returns a current day DateTime to midnight
        /// </summary>
        /// <param name="dt">DateTime value</param>
        /// <returns>Beginning of the day</returns>
        public static DateTime StartOfDay(this DateTime dt) => dt.Date;

        /// <summary>
        /// Returns a current hour with all smaller time interval components set to zero
        /// </summary>
        /// <param name="dt">DateTime value</param>
        /// <returns>Beginning of the hour</returns>
        public static DateTime StartOfHour(this DateTime dt)
        {
            // Minutes, seconds and sub-second ticks are dropped. Kind is passed through so a UTC
            // value stays UTC.
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0, dt.Kind);
        }

        /// <summary>
        /// Returns a current month starting from a first day
        /// </summary>
        /// <param name="dt">DateTime value</param>
        /// <returns>Beginning of the month</returns>
        public static DateTime StartOfMonth(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, 1, 0, 0, 0, dt.Kind);
        }

        /// <summary>
        /// Returns a current financial quarter DateTime to midnight
        /// </summary>
        /// <param name="dt">DateTime value</param>
        /// <returns>Beginning of the quarter</returns>
        public static DateTime StartOfQuarter(this DateTime dt)
        {
            // Integer division picks the quarter's first month: month 5 gives (4 / 3) * 3 + 1 = 4,
            // and month 12 gives (11 / 3) * 3 + 1 = 10.
            return new DateTime(dt.Year, ((dt.Month - 1) / 3 * 3) + 1, 1, 0, 0, 0, dt.Kind);
        }

        /// <summary>
        /// Returns a current semester starting from a first day
        /// </summary>
        /// <param name="dt">DateTime value</param>
        /// <returns>Beginning of the semester</returns>
        public static DateTime StartOfHalfYear(this DateTime dt)
        {
            // Months 1-6 map to January and 7-12 to July, at midnight with the same Kind.
            return new DateTime(dt.Year, dt.Month <= 6 ? 1 : 7, 1, 0, 0, 0, dt.Kind);
        }

        /// <summary>
        /// Returns a current year starting from a first day
        /// </summary>
        /// <param name="dt">DateTime value</param>
        /// <returns>Beginning of the year</returns>
        public static DateTime StartOfYear(this DateTime dt)
        {
            return new DateTime(dt.Year, 1, 1, 0, 0, 0, dt.Kind);
        }

        /// <summary>
        /// Returns a current day end DateTime (milliseconds precision)
        /// Use StartOfNextDay for SQL queries
        /// </summary>
        /// <param name="dt">DateTime value</param>
        /// <returns>End of the day</returns>
        public static DateTime EndOfDay(this DateTime dt)
        {
            // The result is 23:59:59.999 of the same day. Values with extra ticks inside that last
            // millisecond still compare greater than it.
            return StartOfDay(dt).AddDays(1).AddMilliseconds(-1);
        }

        /// <summary>
        /// Compares two DateTime for the same day
        /// </summary>
        /// <param name="dt">A source</param>
        /// <param name="anotherDateTime">Other value to compare with</param>
        /// <returns>True if both are the same</returns>
        public static bool SameDay(this DateTime dt, DateTime anotherDateTime)
        {
            // DateTime equality compares ticks only and ignores Kind. Without this check, a UTC
            // and a Local value with the same wall-clock date would count as the same day.
            if (dt.Kind != anotherDateTime.Kind)
                throw new ArgumentException("DateTime.Kind must be the same");

            return dt.StartOfDay() == anotherDateTime.StartOfDay();
        }

        /// <summary>
        /// Calculates a week of a month
        /// </summary>
        /// <param name="dt">DateTime value</param>
        /// <returns>Week index</returns>
        public static int WeekOfMonth(this DateTime dt)
        {
            // Midnight on the 1st is the base the week index is measured from.
            var first = new DateTime(dt.Year, dt.Month, 1, 0, 0, 0, dt.Kind);

            // Moves dt forward to the last day of its week, i.e. the day before the current
            // culture's FirstDayOfWeek. The result therefore depends on CurrentCulture. Time of
            // day is kept.
            while (dt.Date.AddDays(1).DayOfWeek != CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)
                dt = dt.AddDays(1);

            // If the month starts on the culture's first weekday, the 7th gives 6.x / 7, truncated
            // to 0, so week 1. The 8th moves to the 14th and gives 13.x / 7, so week 2.
            return (int)Math.Truncate(dt.Subtract(first).TotalDays / 7f) + 1;
        }

        /// <summary>
        /// Rounds the current DateTime and save DateTimeKind
        /// </summary>
        /// <param name="dateTime">DateTime value</param>
        /// <param name="accuracy">Rounding precision (TimeSpan.FromMinutes(1), TimeSpan.FromSeconds(1), etc.)</param>
        /// <returns>Rounded DateTime</returns>
        public static DateTime Round(this DateTime dateTime, TimeSpan accuracy)
        {
            // Half an interval is added before integer division, so halves round up: with one
            // minute, 10:00:30 becomes 10:01:00 and 10:00:29 becomes 10:00:00. A zero accuracy
            // throws DivideByZeroException.
            var intervals = (dateTime.Ticks + accuracy.Ticks / 2) / accuracy.Ticks;
            return new DateTime(intervals * accuracy.Ticks, dateTime.Kind);
        }

        /// <summary>
        /// Returns the closest higher or equal value for a given accuracy
        /// </summary>
        /// <param name="dateTime">DateTime value</param>
        /// <param name="accuracy">Rounding precision (TimeSpan.FromMinutes(1), TimeSpan.FromSeconds(1), etc.)</param>
        /// <returns>Ceiling DateTime</returns>
        public static DateTime Ceil(this DateTime dateTime, TimeSpan accuracy)
        {
            // Adding accuracy - 1 ticks moves any remainder to the next interval while exact
            // multiples stay put. With one minute, 10:00:00 stays and 10:00:00 plus one tick
            // becomes 10:01:00.
            long intervals = (dateTime.Ticks + accuracy.Ticks - 1) / accuracy.Ticks;
            return new DateTime(intervals * accuracy.Ticks, dateTime.Kind);
        }

        /// <summary>
        /// Returns a first day of month at midnight
        /// </summary>
        /// <param name="dateTime">DateTime value</param>
        /// <returns>First day of the month</returns>
        public static DateTime FloorMonth(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1, 0, 0, 0, dateTime.Kind);
        }

        /// <summary>
        /// Returns the start of the month because the month has already surpassed the current
        /// </summary>
        /// <param name="dateTime">DateTime value</param>
        /// <returns>First day of next month if current date is non a first day of the month</returns>
        public static DateTime CeilMonth(this DateTime dateTime)
        {
            var result = dateTime.FloorMonth();
            // Only midnight on the 1st is returned as is. Any later time on the 1st moves to the
            // next month.
            return dateTime == result ? dateTime : result.AddMonths(1);
        }

        /// <summary>
        /// Returns a first day of year at midnight
        /// </summary>
        /// <param name="dateTime">DateTime value</param>
        /// <returns>First day of the year</returns>
        public static DateTime FloorYear(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, 1, 1, 0, 0, 0, dateTime.Kind);
        }

        /// <summary>
        /// Returns the start of the year because the year has already surpassed the current
        /// </summary>
        /// <param name="dateTime">DateTime value</param>
        /// <returns>First day of next year if current date is non a first day of the year</returns>
        public static DateTime CeilYear(this DateTime dateTime)
        {
            var result = dateTime.FloorYear();
            // Only midnight on January 1st is returned unchanged. Every other moment moves to the
            // next year's start.
            return dateTime == result ? dateTime : result.AddYears(1);
        }

        /// <summary>
        /// Return a DateTime value with seconds = 0 and ms = 0
        /// </summary>
        /// <param name="dateTime">DateTime value</param>
        /// <returns>DateTime with seconds set to 0</returns>
        public static DateTime FloorToMinute(this DateTime dateTime)
        {
            // This truncates and does not round, so 10:15:59.9 gives 10:15:00.
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 0, dateTime.Kind);
        }

        /// <summary>
        /// Return a DateTime value with ms = 0
        /// </summary>
        /// <param name="dateTime">DateTime value</param>
        /// <returns>DateTime with ms set to 0</returns>
        public static DateTime FloorToSecond(this DateTime dateTime)
        {
            // Truncates sub-second ticks. Kind is preserved.
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Kind);
        }

        /// <summary>
        /// Converts UTC DateTime to DateTime in another TimeZone and back to UTC
        /// </summary>
        /// <param name="dtUTC">Source</param>
        /// <param name="convert">Conversion delegate with "another time zone" value</param>
        /// <param name="convertInTimeZone">Another time zone</param>
        /// <returns>Coverted UTC DateTime</returns>
        public static DateTime InAnotherTimeZone(this DateTime dtUTC, Func<DateTime, DateTime> convert, TimeZoneInfo convertInTimeZone)
        {
            ArgumentNullException.ThrowIfNull(convert);
            ArgumentNullException.ThrowIfNull(convertInTimeZone);

            // ConvertTimeFromUtc rejects a dtUTC whose Kind is Local with ArgumentException.
            var dt = TimeZoneInfo.ConvertTimeFromUtc(dtUTC, convertInTimeZone);
            var dtResult = convert(dt);
            // The delegate's result is read as wall time in convertInTimeZone. A time that falls
            // in that zone's skipped daylight-saving hour makes ConvertTimeToUtc throw.
            return TimeZoneInfo.ConvertTimeToUtc(dtResult, convertInTimeZone);
        }

        /// <summary>
        /// TimeZone wise days period adjustement (adds daylight saving offset)
        /// </summary>
        /// <param name="timeZone">Local time zone definition</param>
        /// <param name="from">Period "from" value</param>
        /// <param name="to">Period "to" value</param>
        public static void ShiftPeriod(this TimeZoneInfo timeZone, ref DateTime from, ref DateTime to)
        {
            ArgumentNullException.ThrowIfNull(timeZone);

            // One offset, taken at from, shifts both ends. A daylight-saving change inside the
            // period does not change the offset applied to to.
            var offset = timeZone.GetUtcOffset(from);
            from = from.Add(offset);
            to = to.Add(offset);
        }

        /// <summary>
        /// Returns UTC offset in minutes
        /// </summary>
        /// <param name="timeZoneInfo">Target</param>
        /// <returns>-720 ... +840 UTC minutes</returns>
        public static int GetUTCOffset(this TimeZoneInfo timeZoneInfo) => (int)timeZoneInfo.GetUtcOffset(DateTime.UtcNow).TotalMinutes;

        /// <summary>
        /// Returns offset as a string like -5, +6 etc.
        /// </summary>
        /// <param name="timeZone">Target</param>
        /// <param name="onDate">Date to get offset from. NULL = DateTime.UtcNow</param>
        /// <returns>-5, +6, +5:30, etc</returns>
        public static string FormatUTCOffset(this TimeZoneInfo timeZone, DateTime? onDate = null)
        {
            ArgumentNullException.ThrowIfNull(timeZone);
            // Offsets are whole minutes. Examples: +330 gives "UTC+5:30", -210 gives "UTC-3:30",
            // -30 gives "UTC-0:30".
            var minutes = (int)timeZone.GetUtcOffset(onDate ?? DateTime.UtcNow).TotalMinutes;
            var hrs = minutes / 60;
            var mins = minutes % 60 == 0 ? "" : $":{Math.Abs(minutes % 60):00}";
            // A zero offset returns "UTC" with no sign or digits.
            if (minutes == 0)
                return "UTC";

            if (minutes > 0)
                return "UTC+" + hrs + mins;

            // hrs is zero or negative here. Math.Abs avoids a second minus sign after the "UTC-"
            // prefix.
            return "UTC-" + Math.Abs(hrs) + mins;
        }

        /// <summary>
        /// Converts a DateOnly to INT
        /// </summary>
        public static int ToInt32(this DateOnly v) => int.Parse($"{v:yyyyMMdd}");

        /// <summary>
        /// Rreturn a min DateOnly value in case of parsng error
        /// </summary>
        public static DateOnly ToDateOnly(this int v)
        {
            // Negative values return MinValue without attempting a parse.
            if (v < 0)
                return DateOnly.MinValue;

            // Only an eight-digit year-month-day number parses. Shorter values, or ones naming a
            // day that does not exist, fall back to DateOnly.MinValue, which also serves as the
            // failure marker.
            return DateOnly.TryParseExact($"{v}", "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var result) ? result : DateOnly.MinValue;
        }
    }
}
