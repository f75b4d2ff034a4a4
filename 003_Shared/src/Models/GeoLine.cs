/*
 * Holds a segment between two GeoPoint ends for the intersection tests. The constructor throws
 * ArgumentNullException when either end is null.
 */
namespace Shared.Models
{
    public class GeoLine
    {
        public GeoPoint From { get; set; }
        public GeoPoint To { get; set; }

        public GeoLine(GeoPoint From, GeoPoint To)
        {
            ArgumentNullException.ThrowIfNull(From);
            ArgumentNullException.ThrowIfNull(To);

            this.From = From;
            this.To = To;
        }

        //*************
        // Overrides
        //*************
        public override string ToString() =>
            $"From=({From}), To=({To})";
    }
}
