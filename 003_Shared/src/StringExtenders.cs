using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace Shared
{
    /// <summary>
    /// Implements extentions to a String type
    /// </summary>
    public static class StringExtenders
    {
        /// <summary>
        /// Returns NULL if a string value is not set
        /// </summary>
        /// <param name="s">Original string</param>
        /// <returns>Original or NULL</returns>
        public static string? OrNull(this string? s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();

        /// <summary>
        /// Reduces the length of a string
        /// </summary>
        /// <param name="s">Original string</param>
        /// <param name="length">New length</param>
        /// <param name="suffix">Suffix to add at end if required. Default = "..."</param>
        /// <returns>Original string if shorter or <paramref name="length"/> characters long string eneded with <paramref name="suffix"/></returns>
		public static string TrimToLength(this string s, int length, string suffix = "...")
        {
            ArgumentNullException.ThrowIfNull(s);
            // The suffix is appended after the cut, so the result is length + suffix.Length
            // characters: "abcdef" with 3 gives "abc...".
            return s.Length <= length ? s : s[..length] + suffix;
        }

        /// <summary>
        /// Exactly six hex digits: red, green, blue.
        /// </summary>
        private static readonly Regex rxRGB = new(@"^([0-9a-f]{2})([0-9a-f]{2})([0-9a-f]{2})$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Exactly eight hex digits, with alpha as the last pair.
        /// </summary>
        private static readonly Regex rxRGBA = new(@"^([0-9a-f]{2})([0-9a-f]{2})([0-9a-f]{2})([0-9a-f]{2})$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Parses HTML color in #RGBA or #RGB format 
        /// </summary>
        /// <param name="s">String to parse</param>
        /// <param name="color">Parsed value</param>
        /// <returns>true if success, otherwise false</returns>
		public static bool TryHtmlColorParse(this string s, out Color color)
        {
            // Null or empty input throws instead of returning false.
            ArgumentException.ThrowIfNullOrEmpty(s);

            // All leading '#' characters are removed. The three-digit short form matches neither
            // pattern and returns false.
            s = s.TrimStart('#');

            Match m = rxRGBA.Match(s);
            if (m.Success)
            {
                var r = m.Groups[1].Value;
                var g = m.Groups[2].Value;
                var b = m.Groups[3].Value;
                var a = m.Groups[4].Value;
                // FromArgb takes alpha first even though the text puts it last: "FF000080" gives A
                // = 0x80, R = 0xFF.
                color = Color.FromArgb(int.Parse(a, NumberStyles.HexNumber), int.Parse(r, NumberStyles.HexNumber), int.Parse(g, NumberStyles.HexNumber), int.Parse(b, NumberStyles.HexNumber));
                return true;
            }

            m = rxRGB.Match(s);
            if (m.Success)
            {
                var r = m.Groups[1].Value;
                var g = m.Groups[2].Value;
                var b = m.Groups[3].Value;
                // The three-argument FromArgb sets alpha to 255.
                color = Color.FromArgb(int.Parse(r, NumberStyles.HexNumber), int.Parse(g, NumberStyles.HexNumber), int.Parse(b, NumberStyles.HexNumber));
                return true;
            }

            color = default(Color);
            return false;
        }

        /// <summary>
        /// Converts a color to a HTML css text presentation
        /// </summary>
        /// <param name="color">Original string</param>
        /// <param name="withAlpha">True to include `A` value</param>
        /// <returns>#RGB and #RGBA by default</returns>
		public static string ToHtmlColor(this Color color, bool withAlpha = false) =>
            withAlpha ?
                $"#{color.R:X2}{color.G:X2}{color.B:X2}{color.A:X2}" :
                $"#{color.R:X2}{color.G:X2}{color.B:X2}";

        /// <summary>
        /// Returns an int[] from a comma delimited string
        /// </summary>
        /// <param name="s">String value</param>
        /// <returns>An int[] value or NULL </returns>
        public static int[]? ParseInts(this string? s)
        {
            // Unparsable parts are dropped and duplicates removed, keeping first-seen order:
            // "3,x,1,3" gives [3, 1]. Null or empty input gives null, while "x" gives an empty
            // array.
            return string.IsNullOrEmpty(s) ? null : s
                .Split(',')
                .Select(p => (int?)(int.TryParse(p, out var v) ? v : null))
                .Where(p => p.HasValue)
                .Select(p => p ?? 0)
                .Distinct()
                .ToArray();
        }
    }
}
