/*
 * Holds an outer ring of GeoPoints and optional hole rings. The constructor requires the outer
 * ring and every hole to have at least three points.
 */
namespace Shared.Models
{
    public class GeoPolygon
    {
        public GeoPoint[] Points { get; set; }
        public GeoPoint[][]? Holes { get; set; }

        public GeoPolygon(GeoPoint[] points, GeoPoint[][]? holes)
        {
            ArgumentNullException.ThrowIfNull(points);

            // The edge tests wrap the last point back to the first, so a ring does not need to
            // repeat its first point.
            if (points.Length < 3)
                throw new ArgumentException("Polygon must have at least 3 points", nameof(points));

            if (holes != null)
            {
                for (var i = 0; i < holes.Length; i++)
                {
                    var hole = holes[i];

                    if (hole.Length < 3)
                        throw new ArgumentException($"Hole [{i}] must have at least 3 points");
                }
            }

            Points = points;
            Holes = holes;
        }

        //*************
        // Overrides
        //*************
        public override string ToString()
        {
            // Example: five outer points with holes of 4 and 3 points give "5 points, 2 holes
            // (4,3)". Null or empty Holes leaves just "5 points".
            return
                Points.Length.ToString() + " points" +
                (Holes != null && Holes.Length > 0 ? ", " +
                    Holes.Length.ToString() +
                        " holes " + "(" +
                           string.Join(',', Holes.Select(p => p.Length)) + ")" : "");
        }
    }
}
