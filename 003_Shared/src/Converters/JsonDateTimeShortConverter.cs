/*
 * Converts DateTime to and from JSON strings, treating every value as UTC. Read parses invariant
 * text and labels the result Utc, and Write emits whole seconds followed by Z.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Shared.Converters
{
    public sealed class JsonDateTimeShortConverter : JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.String)
            {
                var value = reader.GetString();

                // Non-string tokens and null, empty or unparseable text all fall through to
                // default(DateTime) rather than raising an error.
                if (value != null && value.Length > 0)
                {
                    if (DateTime
                        .TryParse(value, DateTimeFormatInfo.InvariantInfo,
                        DateTimeStyles.AdjustToUniversal, out var dt))
                        {
                            // AdjustToUniversal shifts text that carries an offset or Z into UTC.
                            // Text without zone information stays Unspecified, so it is relabelled
                            // Utc without shifting.
                            if (dt.Kind != DateTimeKind.Utc)
                                dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);

                            return dt;
                        }
                }
            }
            return default;
        }

        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString("s") + "Z");
        }
    }
}
