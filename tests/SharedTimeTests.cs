/*
 * Checks date and time helpers, JSON converters, a stopwatch wrapper and calendar file output. A
 * custom zone fixed at two hours ahead of UTC, with no adjustment rules, gives the zone-dependent
 * tests a known offset, so the expected local times can be written out by hand. Most expectations
 * are exact, and only the stopwatch test uses ranges, because it measures real sleeps.
 */
using System.Diagnostics;
using System.Text.Json;
using Shared;
using Shared.Converters;

namespace Tests;

public class SharedTimeTests
{
    private static readonly TimeZoneInfo PlusTwo =
        TimeZoneInfo.CreateCustomTimeZone("Test/PlusTwo", TimeSpan.FromHours(2), "PlusTwo", "PlusTwo");

    [Fact]
    public void DateTimeExtendersCoverWeeksPeriodsAndZones()
    {
        var wed = new DateTime(2024, 5, 15, 13, 45, 10, DateTimeKind.Utc);

        // Days are numbered from Monday as 0, so the Wednesday fixture gives 2 and StartOfWeek
        // lands two days earlier.
        Assert.Equal(2, wed.GetDayOfWeek());
        Assert.Equal(new DateTime(2024, 5, 13), wed.StartOfWeek());
        Assert.Equal(new DateTime(2024, 5, 15, 13, 0, 0), wed.StartOfHour());
        Assert.Equal(new DateTime(2024, 4, 1), wed.StartOfQuarter());
        Assert.Equal(new DateTime(2024, 1, 1), wed.StartOfHalfYear());
        Assert.Equal(new DateTime(2024, 5, 15, 23, 59, 59, 999), wed.EndOfDay());
        // Ceil moves 13:45:10 up to the next whole minute, 13:46; CeilMonth leaves a value already
        // on a month start unchanged.
        Assert.Equal(new DateTime(2024, 5, 15, 13, 46, 0), wed.Ceil(TimeSpan.FromMinutes(1)));
        Assert.Equal(new DateTime(2024, 6, 1), wed.CeilMonth());
        Assert.Equal(new DateTime(2024, 5, 1), new DateTime(2024, 5, 1).CeilMonth());
        Assert.Equal(new DateTime(2025, 1, 1), wed.CeilYear());
        Assert.Equal(new DateTime(2024, 5, 15, 13, 45, 0), wed.FloorToMinute());
        // Kind is carried through, so a UTC input yields a UTC month start.
        Assert.Equal(DateTimeKind.Utc, wed.StartOfMonth().Kind);

        // 22:30Z is 00:30 next day at +2; its local midnight is 22:00Z.
        var midnight = new DateTime(2024, 5, 15, 22, 30, 0, DateTimeKind.Utc).InAnotherTimeZone(d => d.StartOfDay(), PlusTwo);
        Assert.Equal(new DateTime(2024, 5, 15, 22, 0, 0), midnight);
        Assert.Equal("UTC+2", PlusTwo.FormatUTCOffset());
        Assert.Equal(120, PlusTwo.GetUTCOffset());

        Assert.Equal(20240515, new DateOnly(2024, 5, 15).ToInt32());
        Assert.Equal(new DateOnly(2024, 5, 15), 20240515.ToDateOnly());
        // Integers are read as yyyymmdd; month 13 and negative numbers are not dates and fall back
        // to MinValue.
        Assert.Equal(DateOnly.MinValue, 20241340.ToDateOnly());
        Assert.Equal(DateOnly.MinValue, (-1).ToDateOnly());
    }

    [Fact]
    public void UnixTimeRoundTripsPast2038()
    {
        var dt = new DateTime(2040, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // The seconds count exceeds Int32.MaxValue, so it is held in a long, and converting back
        // gives the same instant.
        Assert.Equal(2208988800L, dt.ToUnixTime());
        Assert.Equal(dt, dt.ToUnixTime().FromUnixTime());
    }

    [Fact]
    public void RoundGoesToTheNearestAndTiesUp()
    {
        // 29.9999999 seconds is one tick short of half a minute, so the value rounds down to
        // 12:00.
        var belowHalf = new DateTime(2024, 5, 15, 12, 0, 29).AddTicks(9_999_999);

        Assert.Equal(new DateTime(2024, 5, 15, 12, 0, 0), belowHalf.Round(TimeSpan.FromMinutes(1)));
        Assert.Equal(new DateTime(2024, 5, 15, 12, 1, 0), new DateTime(2024, 5, 15, 12, 0, 30).Round(TimeSpan.FromMinutes(1)));
        // At tick level, 1 is nearer 0 than 3, and 5 is exactly half of 10, so it ties upward to
        // 10.
        Assert.Equal(0, new DateTime(1).Round(TimeSpan.FromTicks(3)).Ticks);
        Assert.Equal(10, new DateTime(5).Round(TimeSpan.FromTicks(10)).Ticks);
    }

    [Fact]
    public void StopwatchMarksMeasureSinceTheLastMarkAndRestart()
    {
        using var sw = new StopwatchDecorator();
        Thread.Sleep(300);
        Assert.True(sw.GetMark() >= TimeSpan.FromMilliseconds(290));
        Assert.True(sw.Elapsed() >= TimeSpan.FromMilliseconds(290));

        sw.Restart();
        Thread.Sleep(50);
        // GetMark counts from the last mark or restart, and Elapsed starts again after Restart, so
        // both stay under the first 300 ms sleep.
        var mark = sw.GetMark();

        Assert.InRange(mark.TotalMilliseconds, 40, 250);
        Assert.True(sw.Elapsed() < TimeSpan.FromMilliseconds(290));
    }

    [Fact]
    public void JsonConvertersReadAndWriteShortForms()
    {
        var options = new JsonSerializerOptions { Converters = { new JsonDateTimeShortConverter(), new TimeOnlyConverter() } };

        var dt = JsonSerializer.Deserialize<DateTime>("\"2024-05-15T14:30:00+02:00\"", options);
        Assert.Equal(new DateTime(2024, 5, 15, 12, 30, 0), dt);
        // The +02:00 offset is applied and the result is normalised to UTC: 14:30 becomes 12:30
        // with Kind Utc.
        Assert.Equal(DateTimeKind.Utc, dt.Kind);
        Assert.Equal(default, JsonSerializer.Deserialize<DateTime>("\"\"", options));
        // An empty string and a JSON number both read as default rather than throwing.
        Assert.Equal(default, JsonSerializer.Deserialize<DateTime>("42", options));
        // Writing drops the 700 ms instead of rounding up, and appends Z.
        Assert.Equal("\"2024-05-15T12:30:00Z\"", JsonSerializer.Serialize(dt.AddMilliseconds(700), options));

        Assert.Equal(new TimeOnly(7, 45), JsonSerializer.Deserialize<TimeOnly>("\"07:45\"", options));
        // Seconds are dropped on write, so 07:45:30 comes out as 07:45.
        Assert.Equal("\"07:45\"", JsonSerializer.Serialize(new TimeOnly(7, 45, 30), options));
    }

    [Fact]
    public void CalendarFileWritesTheEventInItsZone()
    {
        var ics = new ICSFile(new DateTime(2024, 5, 15, 14, 30, 0, DateTimeKind.Utc),
            new DateTime(2024, 5, 15, 15, 0, 0, DateTimeKind.Utc), PlusTwo, "Team\nsync", "Room 1").ToString();

        Assert.StartsWith("BEGIN:VCALENDAR", ics);
        Assert.Contains("TZOFFSETFROM:+0200", ics);
        // The UTC start and end are shifted into the zone, so 14:30Z becomes 16:30 local, and both
        // are tagged with the zone id.
        Assert.Contains("DTSTART;TZID=Test/PlusTwo:20240515T163000", ics);
        Assert.Contains("DTEND;TZID=Test/PlusTwo:20240515T170000", ics);
        // The newline in the summary becomes a space, and without a description argument no
        // DESCRIPTION line is written.
        Assert.Contains("SUMMARY:Team sync" + Environment.NewLine, ics);
        Assert.DoesNotContain("DESCRIPTION", ics);
        Assert.Contains("DESCRIPTION:Agenda", new ICSFile(DateTime.UtcNow, DateTime.UtcNow, PlusTwo, "s", "l", "Agenda").ToString());
    }
}
