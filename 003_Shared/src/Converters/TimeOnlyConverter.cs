/*
 * Converts TimeOnly to and from JSON strings, writing hours and minutes only, so seconds do not
 * survive a round trip.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Shared.Converters
{
    /// <summary>
    /// Reads and writes <see cref="TimeOnly" /> values as "HH:mm" strings.
    /// </summary>
    public sealed class TimeOnlyConverter : JsonConverter<TimeOnly>
    {
        public override TimeOnly Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {            
            var value = reader.GetString();

            // Null or empty text yields midnight. Any other text goes to TimeOnly.Parse, which
            // throws FormatException when it cannot parse it.
            return string.IsNullOrEmpty(value)
                ? default
                : TimeOnly.Parse(value);
        }

        public override void Write(Utf8JsonWriter writer, TimeOnly value, JsonSerializerOptions options)
            => writer.WriteStringValue(value.ToString("HH:mm"));
    }
}
