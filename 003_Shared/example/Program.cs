// A short tour of the Shared library: each line prints one call's result.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using Shared.Interfaces;
using Shared.Models;

var now = new DateTime(2040, 1, 1, 12, 34, 56, DateTimeKind.Utc);
// The u format prints universal sortable time and d a short date.
Console.WriteLine($"Unix time of {now:u}: {now.ToUnixTime()}, start of quarter: {now.StartOfQuarter():d}");
Console.WriteLine($"Rounded to 5 minutes: {now.Round(TimeSpan.FromMinutes(5)):T}");

var sofia = new GeoPoint(42.6977, 23.3219);
var plovdiv = new GeoPoint(42.1354, 24.7453);
// DistanceTo's result is divided by 1000 to print as km with one decimal; the bearing prints with
// none.
Console.WriteLine($"Sofia to Plovdiv: {sofia.DistanceTo(plovdiv) / 1000:F1} km, bearing {sofia.BearerTo(plovdiv):F0} degrees");

var passwords = new ServiceCollection().AddPasswordService().BuildServiceProvider().GetRequiredService<IPasswordService>();
// The hash is then checked against the same password it came from; Generate's second argument asks
// for a complex password.
var hash = passwords.Hash("correct horse");
Console.WriteLine($"Generated password: {passwords.Generate(12, mustBeComplex: true)}, hash verifies: {passwords.VerifyHash("correct horse", hash)}");

// The configuration comes from a JSON string, not a file.
var cfg = new ConfigurationBuilder().AddJson("{\"Greeting\":\"hello\"}").Build();
Console.WriteLine($"Configuration from text: Greeting={cfg["Greeting"]}");

// Page 2 of size 10 skips 20 items, so 21 to 30 of 1..100 print.
Console.WriteLine($"Page 2 of 1..100 by 10: {string.Join(",", Enumerable.Range(1, 100).AsQueryable().AsPageable(new PageParams(2, 10)))}");
// The colour is parsed, then written back as HTML text.
Console.WriteLine($"Colour #FF8000 parses: {"#FF8000".TryHtmlColorParse(out var color)} -> {color.ToHtmlColor()}");
