/*
 * Checks a range of shared helpers: exception unwrapping, configuration sources, fallbacks and
 * clamping, string and colour parsing, tagged unions, the password service, a log enricher,
 * delegate adapters, a cache item and geographic measurement. Each test builds its inputs inline
 * and asserts on the returned values, so the expectations spell out the edge cases, such as blank,
 * duplicate or out-of-range input. Only the password test resolves its service through dependency
 * injection, from a freshly built provider.
 */
using System.Drawing;
using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Serilog.Events;
using Shared;
using Shared.Concurrency;
using Shared.Interfaces;
using Shared.Models;
using Shared.Services;

namespace Tests;

public class SharedMiscTests
{
    [Fact]
    public void FlattenReturnsTheInnermostException()
    {
        var inner = new InvalidOperationException("root");
        // The root sits two levels down, inside an AggregateException inside a plain Exception,
        // and an exception with no inner one flattens to itself.
        var outer = new Exception("a", new AggregateException("b", inner));

        Assert.Same(inner, outer.Flatten());
        Assert.Same(inner, inner.Flatten());
    }

    [Fact]
    public void ConfigurationComesFromJsonTextAndObjects()
    {
        var cfg = new ConfigurationBuilder()
            .AddJson("{\"a\":\"1\"}")
            .AddJsonObject(new { x = new { y = new { b = "yes" } } })
            .Build();

        Assert.Equal("1", cfg["a"]);
        Assert.Equal("yes", cfg["x:y:b"]);
    }

    [Fact]
    public void FallbacksAndBounds()
    {
        string? missing = null;

        Assert.Equal("alt", missing!.Or("alt"));
        Assert.Equal("set", "set".Or(() => "alt"));
        Assert.Equal("alt", missing!.Or(() => "alt"));
        // Ensure clamps to the inclusive range: -5 rises to 1, 7 stays, and 50 falls to 10.
        Assert.Equal(1, (-5).Ensure(1, 10));
        Assert.Equal(7, 7.Ensure(1, 10));
        Assert.Equal(10, 50.Ensure(1, 10));
    }

    [Fact]
    public void StringExtendersTrimParseAndFormat()
    {
        Assert.Null("  ".OrNull());
        Assert.Equal("a", " a ".OrNull());
        Assert.Equal("abc", "abc".TrimToLength(5));
        // A string longer than the limit is cut to that length and gets "..." appended; a shorter
        // one comes back unchanged.
        Assert.Equal("ab...", "abcdef".TrimToLength(2));
        // Non-numeric parts are skipped and the repeated 1 appears once; an empty string yields
        // null, not an empty array.
        Assert.Equal(new[] { 1, 3 }, "1,x,3,1".ParseInts());
        Assert.Null("".ParseInts());

        Assert.True("#FF8000".TryHtmlColorParse(out var rgb));
        Assert.Equal(Color.FromArgb(255, 128, 0).ToArgb(), rgb.ToArgb());
        // The leading # is optional, and eight hex digits carry an alpha channel, which
        // ToHtmlColor writes only when withAlpha is set.
        Assert.True("10203040".TryHtmlColorParse(out var rgba));
        Assert.Equal("#10203040", rgba.ToHtmlColor(withAlpha: true));
        Assert.Equal("#102030", rgba.ToHtmlColor());
    }

    [Theory]
    [InlineData("yellow")]
    [InlineData("#gghhii")]
    [InlineData("#12345")]
    public void TryHtmlColorParseRefusesWhatIsNotHex(string text)
    {
        Assert.False(text.TryHtmlColorParse(out var color));
        Assert.Equal(default, color);
    }

    [Fact]
    public void UnionsHoldOneValueAndDispatchOnIt()
    {
        Either<int, string> right = "r";
        Assert.True(right.TryGetValue(out string r));
        Assert.Equal("r", r);
        Assert.False(right.TryGetValue(out int _));
        // Case runs the branch for the held value: the string branch returns its length 1 plus 1.
        Assert.Equal(2, right.Case(_ => 1, s => s.Length + 1));
        Assert.Equal(new Either<int, string>(5), (Either<int, string>)5);
        Assert.NotEqual(new Either<int, string>(5), right);
        Assert.Equal("Empty", new Either<int, string>((string)null!).ToString());

        // ToString names the held slot by a zero-based index, so a string in the second position
        // prints as T1 and a long in the sixth as T5.
        Assert.Equal("T1: x", new OneOf<int, string>("x").ToString());
        Assert.Equal(2, new OneOf<int, string, double>(1.5).Match(_ => 0, _ => 1, _ => 2));
        Assert.Equal(3, new OneOf<int, string, double, bool>(true).Match(_ => 0, _ => 1, _ => 2, _ => 3));
        Assert.True(new OneOf<int, string, double, bool, char>('c').TryGetValue(out char c) && c == 'c');
        var six = new OneOf<int, string, double, bool, char, long>(6L);
        Assert.False(six.TryGetValue(out int _));
        Assert.Equal("T5: 6", six.ToString());
    }

    [Fact]
    public async Task PasswordServiceGeneratesChecksAndVerifies()
    {
        var passwords = new ServiceCollection().AddPasswordService().BuildServiceProvider().GetRequiredService<IPasswordService>();

        // The expected alphabet leaves out I, O, U, 0 and 1, and a length of zero is rejected.
        Assert.Matches("^[A-HJ-NP-TV-Z2-9]{12}$", passwords.Generate(12, mustBeComplex: false));
        Assert.Equal(30, passwords.Generate(30, mustBeComplex: true).Length);
        Assert.Throws<ArgumentException>(() => passwords.Generate(0, false));
        Assert.Matches("^[0-9]{6}$", passwords.GenerateDigits(6));
        Assert.Matches("^[A-Z0-9]{16}$", passwords.GenerateString());

        // The third argument demands a special character: "Abcdef12" passes without that demand
        // and fails with it, while all-lowercase or too-short input fails either way.
        Assert.True(passwords.IsComplex("Abcdef12", 8, false));
        Assert.False(passwords.IsComplex("Abcdef12", 8, true));
        Assert.True(passwords.IsComplex("Abcdef1!", 8, true));
        Assert.False(passwords.IsComplex("abcdef12", 8, false));
        Assert.False(passwords.IsComplex("Abc1", 8, false));

        var hash = await Task.Run(() => passwords.Hash("s3cret"));
        Assert.Equal(64, hash.Length);
        Assert.True(passwords.VerifyHash("s3cret", hash));
        Assert.False(passwords.VerifyHash("S3cret", hash));
        // A truncated hash, like a changed format byte, makes verification return false rather
        // than throw.
        Assert.False(passwords.VerifyHash("s3cret", hash[..20]));
        hash[3] = 2; // unknown format version
        Assert.False(passwords.VerifyHash("s3cret", hash));
    }

    [Theory]
    [InlineData("App.Services.Data.Repo", "App/Repo")]
    [InlineData("Microsoft.AspNetCore.RequestLoggingMiddleware", "Request")]
    [InlineData("App.Repo", "App.Repo")]
    [InlineData("Repo", "Repo")]
    public void SourceContextIsShortened(string source, string expected)
    {
        var ev = new LogEvent(DateTimeOffset.Now, LogEventLevel.Information, null, Serilog.Events.MessageTemplate.Empty,
            [new LogEventProperty("SourceContext", new ScalarValue(source))]);

        // Names with more than two segments collapse to first/last, the request-logging middleware
        // maps to "Request", and one or two segments stay as they are.
        new SourceContextEnricher().Enrich(ev, null!);

        Assert.Equal(expected, ((ScalarValue)ev.Properties["SourceContext"]).Value);
    }

    [Fact]
    public async Task DelegateAdaptersWrapSyncAndAsyncCalls()
    {
        var got = 0;
        Func<int, ValueTask> set = x => { got = x; return ValueTask.CompletedTask; };
        Action<int> add = x => got += x;
        Func<int, int> twice = x => x * 2;

        // WithResult turns a result-less async delegate into one whose awaited result is null, and
        // the original side effect still runs.
        Assert.Null(await set.WithResult()(4));
        Assert.Equal(4, got);
        await add.AsAsync()(1);
        Assert.Equal(5, got);
        Assert.Equal(6, await twice.AsAsync()(3));
    }

    [Fact]
    public void TemporaryItemConvertsToItsAccumulatedText()
    {
        var item = new CacheTemporaryItem("k", new StringBuilder("ab"));
        item.Accumulator.Append('c');
        // The implicit conversion reads the accumulator when it runs, so the character appended
        // after construction is included.
        string text = item;

        Assert.Equal("abc", text);
    }

    [Fact]
    public void GeographyMeasuresAndTests()
    {
        var origin = new GeoPoint(0, 0);
        var east = new GeoPoint(0, 1);
        var north = new GeoPoint(1, 0);

        // One degree along the equator on WGS84 is about 111.32 km.
        Assert.InRange(origin.DistanceTo(east), 111_310, 111_330);
        Assert.Equal(0, origin.DistanceTo(new GeoPoint(0, 0)));

        // Equal within the tolerance across a micro-degree boundary: one hash bucket.
        Assert.Contains(new GeoPoint(0.0000010001, 0), new HashSet<GeoPoint> { new GeoPoint(0.0000009999, 0) });
        // Angles are compass-style, with 0 toward north, 90 toward east and 270 toward west, and
        // BearerTo agrees in these cases.
        Assert.Equal(90, origin.AngleTo(east), 6);
        Assert.Equal(0, origin.AngleTo(north), 6);
        Assert.Equal(270, east.AngleTo(origin), 6);
        Assert.Equal(90, origin.BearerTo(east), 6);
        Assert.Equal(180, north.BearerTo(origin), 6);

        var square = new[] { new GeoPoint(0, 0), new GeoPoint(0, 10), new GeoPoint(10, 10), new GeoPoint(10, 0) };
        var hole = new[] { new GeoPoint(4, 4), new GeoPoint(4, 6), new GeoPoint(6, 6), new GeoPoint(6, 4) };
        var polygon = new GeoPolygon(square, [hole]);
        Assert.True(new GeoPoint(2, 2).InsideInPolygon(polygon));
        Assert.False(new GeoPoint(5, 5).InsideInPolygon(polygon));
        Assert.False(new GeoPoint(20, 5).InsideInPolygon(polygon));
        // A point inside the hole counts as outside, and so does a point lying on the outer edge.
        Assert.False(new GeoPoint(0, 5).InsideInPolygon(polygon));
        Assert.Equal("4 points, 1 holes (4)", polygon.ToString());
        Assert.Throws<ArgumentException>(() => new GeoPolygon(square[..2], null));

        var diagonal = new GeoLine(new GeoPoint(0, 0), new GeoPoint(10, 10));
        Assert.True(diagonal.Intersect(new GeoLine(new GeoPoint(0, 10), new GeoPoint(10, 0))));
        Assert.False(diagonal.Intersect(new GeoLine(new GeoPoint(11, 11), new GeoPoint(12, 12))));
        // Collinear segments intersect only when they overlap: the 11–12 segment misses, and the
        // 5–12 one shares part of the diagonal.
        Assert.True(diagonal.Intersect(new GeoLine(new GeoPoint(5, 5), new GeoPoint(12, 12))));
        Assert.True(new GeoLine(new GeoPoint(5, 5), new GeoPoint(5, 20)).Intersect(square));
        // Against a ring only the edges are tested, so a segment lying wholly inside the square
        // does not intersect.
        Assert.False(new GeoLine(new GeoPoint(2, 2), new GeoPoint(3, 3)).Intersect(square));

        // A one-degree square at the equator: about 111.3 km by 110.6 km.
        var cell = new GeoPolygon([new GeoPoint(0, 0), new GeoPoint(0, 1), new GeoPoint(1, 1), new GeoPoint(1, 0)], null);
        // 111.3 km times 110.6 km is about 1.231e10 square metres, which falls inside the asserted
        // range.
        Assert.InRange(cell.Area(), 1.22e10, 1.24e10);
    }
}
