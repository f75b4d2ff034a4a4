namespace Shared.Models
{
    public class GeoPoint
    {
        /// <summary>
        /// Tolerance in degrees for IsSame and IsEmpty, and for skipping tiny offsets in Area.
        /// </summary>
        internal const double EPS = 1e-7;

        public double Lat { get; set; }
        public double Lng { get; set; }

        /// <summary>
        /// This constructor and the property setters skip the range checks.
        /// </summary>
        public GeoPoint() {}

        public GeoPoint(double lat, double lng)
        {
            if (lat < -90 || lat > 90)
                throw new ArgumentOutOfRangeException(nameof(lat));

            if (lng < -180 || lng > 180)
                throw new ArgumentOutOfRangeException(nameof(lng));

            Lat = lat;
            Lng = lng;
        }

        public GeoPoint Clone() =>
            new GeoPoint(Lat, Lng);

        /// <summary>
        /// Both coordinates within EPS of 0, so a real point at 0,0 also counts as empty.
        /// </summary>
        public bool IsEmpty() =>
            Lat <= EPS && Lat >= -EPS &&
            Lng <= EPS && Lng >= -EPS;

        public bool IsSame(GeoPoint gp) =>
            Math.Abs(Lat - gp.Lat) < EPS &&
            Math.Abs(Lng - gp.Lng) < EPS;

        //*************
        // Overrides
        //*************
        /// <summary>
        /// Equal points may lie on both sides of any rounding boundary of the coordinates, so all
        /// points share one hash code and hashed collections decide by Equals.
        /// </summary>
        public override int GetHashCode() => 0;

        /// <summary>
        /// Equality is IsSame, within EPS on both axes, not exact comparison.
        /// </summary>
        public override bool Equals(object? obj) =>
            obj is GeoPoint gp && IsSame(gp);

        public override string ToString() =>
            $"Lat={Lat}, Lng={Lng}";
    }
}
