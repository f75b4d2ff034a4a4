/*
 * Computes geometry on latitude/longitude points in degrees. DistanceTo scales a haversine central
 * angle by a direction-dependent ellipsoid radius, and AngleTo and BearerTo give initial bearings
 * in degrees. InsideInPolygon counts ray crossings through pointInsidePolygon, edgeType and
 * classify, and the Intersect overloads compare signed triangle areas. Area measures offsets with
 * DistanceTo before a shoelace sum. The planar tests treat Lng as x and Lat as y.
 */
using System.Numerics;
using System.Runtime.Intrinsics;

namespace Shared.Models
{
    //******************************************************
    // Extensions to operate geo-Points, -Lines and -Polys
    //******************************************************
    /// <summary>
    /// https://www.movable-type.co.uk/scripts/latlong.html
    /// </summary>
    public static class GeoExtenders
    {
        /// <summary>
        /// D2R_2 is half of D2R_1, so multiplying a degree difference by it gives the half angle
        /// that the haversine terms need.
        /// </summary>
        private const double D2R_1 = Math.PI / 180; // Basic ...
        private const double R2D_1 = 180 / Math.PI; // Basic ...

        private const double D2R_2 = Math.PI / 360; // Precise ...
                                                    // Ellipsoid parameters (WGS84)
        private const double k1 = 0.006739496742337;
        private const double k2 = 6.3351515664663210E+06;
        private const double k3 = 0.993260503257663;

        /// <summary>
        /// Геодезическа обратна задача
        /// </summary>
        public static double DistanceTo(this GeoPoint from, GeoPoint to)
        {
            if (from.IsEmpty() && to.IsEmpty() || from.IsSame(to))
                return .0;

            double L = (from.Lng - to.Lng) * D2R_1;

            double cosB2 = Math.Cos(to.Lat * D2R_1);

            // Both half-angle sines share one Vector128 so that a single multiply squares them:
            // syn[0] for latitude and syn[1] for longitude.
            var lb = Vector128.Create(
                Math.Sin((from.Lat - to.Lat) * D2R_2),
                Math.Sin(L * .5));

            var syn = lb * lb;

            // Formula #16
            var cosC = syn[0] + Math.Cos(from.Lat * D2R_1) * cosB2 * syn[1];

            // cosC is a haversine and must lie in [0,1]. Rounding outside that range would make
            // Sqrt or Asin return NaN, so it is clamped to the nearer end (antipodes give 1).
            cosC = Math.Clamp(cosC, 0, 1);

            // t is the central angle in radians. Example: two equator points one degree of
            // longitude apart give cosC near 7.6e-5 and t near 0.01745.
            double t = 2.0 * Math.Asin(Math.Sqrt(cosC));

            // cosC is reused here for the sine of the azimuth, cos(lat2)·sin(L)/sin(t). In the
            // equator example it is -1, so B is -90 degrees.
            cosC = t != 0 ? (cosB2 * Math.Sin(L)) / Math.Sin(t) : 0; // Can't divide by zero

            // Rounding can push this sine slightly past ±1, where Asin would return NaN.
            if (cosC < -1)
                cosC = -1;

            if (cosC > 1)
                cosC = 1;

            // Ellipsoidal term
            double a = Math.Sin((from.Lat + to.Lat) * D2R_2);

            double es2 = 1.0 - k1 * a * a;

            double B = Math.Asin(cosC);

            (double sin, double cos) = Math.SinCos(B);

            var t2 = Vector128.Create(sin, cos);

            var xy = t2 * t2;

            // Combines the constants with es2 and the squared sine and cosine of B into a radius
            // for this direction. Squaring makes the sign of B irrelevant, and in the equator
            // example ret reduces to k2 / k3.
            double ret = k2 / (es2 * Math.Sqrt(es2)) / (k3 * xy[0] / es2 + xy[1]);

            return t * ret;
        }

        /// <summary>
        /// Прав пътен ъгъл
        /// </summary>
        public static double AngleTo(this GeoPoint from, GeoPoint to)
        {
            if (from.IsSame(to))
                return .0;

            var lng = Math.SinCos((to.Lng - from.Lng) * D2R_1);

            var from_lat = Math.SinCos(from.Lat * D2R_1);

            var to_lat = Math.SinCos(to.Lat * D2R_1);

            var y = lng.Sin * to_lat.Cos;

            var x = from_lat.Cos * to_lat.Sin - from_lat.Sin * to_lat.Cos * lng.Cos;

            // Atan2 returns -180 to 180, and adding 360 before the remainder maps that to 0 up to
            // 360. Example: from Lat 0 Lng 0 to Lat 0 Lng 1, y is sin 1° and x is 0, so the result
            // is 90.
            return (Math.Atan2(y, x) * 180 / Math.PI + 360) % 360;
        }

        /// <summary>
        /// Проверка point внутри polygon
        /// </summary>
        public static bool InsideInPolygon(this GeoPoint pnt, GeoPolygon polygon)
        {
            // Проверка външен контур
            if (pnt.pointInsidePolygon(polygon.Points) != ePointToPoly.INSIDE)
                return false;

            // Проверка холовете
            if (polygon.Holes != null && polygon.Holes
                    .Any(p => pnt.pointInsidePolygon(p) == ePointToPoly.INSIDE))
                return false;

            // A point on the outer boundary was rejected above. A point on a hole's boundary
            // reaches here and counts as inside, because only INSIDE excludes it.
            return true;
        }

        // Проверка point спрямо polygon
        private static ePointToPoly pointInsidePolygon(
            this GeoPoint pnt,
            GeoPoint[] points)
        {
            bool res = false;

            int j = 0;
            int p1 = 1;
            int len = points.Length;

            // p1 % len is the vertex after j, so the final edge closes the ring back to points[0]
            // without needing a repeated point.
            for (; j < len; j++, p1++)
            {
                var next = points[p1 % len];

                edgeTypeEnum edgeType = pnt
                    .edgeType(points[j], next);

                switch (edgeType)
                {
                    case edgeTypeEnum.TOUCHING:
                        return ePointToPoly.BOUNDARY;
                    case edgeTypeEnum.CROSSING:
                        // Each crossing flips the parity, and an odd count means inside. An empty
                        // array checks no edges and gives OUTSIDE.
                        res = !res; break;
                }
            }

            return !res ? ePointToPoly.OUTSIDE : ePointToPoly.INSIDE;
        }

        private enum ClassifyEnum
        {
            LEFT, RIGHT, BEYOND, BEHIND, BETWEEN, ORIGIN, DESTINATION
        }

        /// <summary>
        /// Тип на точката спрямо полигон
        /// </summary>
        private enum ePointToPoly
        {
            INSIDE,
            OUTSIDE,
            BOUNDARY
        }

        private enum edgeTypeEnum
        {
            TOUCHING,
            CROSSING,
            INESSENTIAL
        };

        // Съотношение на точка спрямо ръб от полигон
        private static edgeTypeEnum edgeType(this GeoPoint pnt, GeoPoint pv, GeoPoint pw)
        {
            switch (pnt.classify(pv, pw))
            {
                // Only upward edges with the point on their left, or downward edges with it on
                // their right, count as crossings. The latitude range is half-open. Example: an
                // edge from Lat 0 to Lat 2 at Lng 0, with the point at Lat 1 Lng -1, is LEFT and a
                // CROSSING.
                case ClassifyEnum.LEFT: return
                    (pv.Lat < pnt.Lat) && (pnt.Lat <= pw.Lat) ? edgeTypeEnum.CROSSING : edgeTypeEnum.INESSENTIAL;
                case ClassifyEnum.RIGHT: return
                    (pw.Lat < pnt.Lat) && (pnt.Lat <= pv.Lat) ? edgeTypeEnum.CROSSING : edgeTypeEnum.INESSENTIAL;

                // A collinear point lying on the edge, ends included, makes the edge TOUCHING.
                // BEHIND and BEYOND fall to the default.
                case ClassifyEnum.BETWEEN:
                case ClassifyEnum.ORIGIN:
                case ClassifyEnum.DESTINATION:
                    return edgeTypeEnum.TOUCHING;

                default:
                    return edgeTypeEnum.INESSENTIAL;
            }
        }

        private static ClassifyEnum classify(
            this GeoPoint pnt,
            GeoPoint p0,
            GeoPoint p1)
        {
            var a = p1.Lng - p0.Lng;
            var b = p1.Lat - p0.Lat;

            var c = pnt.Lng - p0.Lng;
            var d = pnt.Lat - p0.Lat;

            // Cross product of the edge p0→p1 with p0→pnt. It is positive when pnt lies left of
            // the edge direction, and zero means collinear.
            double area = a * d - c * b;

            if (area > 0)
                return ClassifyEnum.LEFT;

            if (area < 0)
                return ClassifyEnum.RIGHT;

            if ((a * c < 0) || (b * d < 0))
                return ClassifyEnum.BEHIND;

            if ((a * a + b * b) < (c * c + d * d))
                return ClassifyEnum.BEYOND;

            if (p0.IsSame(pnt))
                return ClassifyEnum.ORIGIN;

            if (p1.IsSame(pnt))
                return ClassifyEnum.DESTINATION;

            return ClassifyEnum.BETWEEN;
        }

        private static bool intersect(double a, double b, double c, double d) =>
            Math.Max(a, b) >= Math.Min(c, d)
            && Math.Max(c, d) >= Math.Min(a, b);

        /// <summary>
        /// Twice the signed area of triangle abc. Its sign tells which side of line a→b point c
        /// lies on.
        /// </summary>
        private static double square(
            GeoPoint a,
            GeoPoint b,
            GeoPoint c) =>
            a.Lng * (b.Lat - c.Lat) + // ax (by - cy)
            b.Lng * (c.Lat - a.Lat) + // bx (cy - ay)
            c.Lng * (a.Lat - b.Lat);  // cx (ay - by)

        public static bool Intersect(this GeoLine a, GeoLine b)
        {
            var d1 = square(a.From, a.To, b.From);
            var d2 = square(a.From, a.To, b.To);
            var d3 = square(b.From, b.To, a.From);
            var d4 = square(b.From, b.To, a.To);

            // If all four values are zero, the segments are collinear and meet only if their
            // extents overlap on both axes. Otherwise each segment's ends must straddle the
            // other's line, and a zero product counts as touching. Example: (0,0)-(2,2) against
            // (0,2)-(2,0) gives 4 and -4 for both pairs, so they intersect.
            return d1 == 0 && d2 == 0 && d3 == 0 && d4 == 0
                ? intersect(a.From.Lng, a.To.Lng, b.From.Lng, b.To.Lng) &&
                  intersect(a.From.Lat, a.To.Lat, b.From.Lat, b.To.Lat)
                : d1 * d2 <= 0 && d3 * d4 <= 0;
        }

        /// <summary>
        /// Tests every ring edge, including the closing one, and returns at the first hit. An empty
        /// array gives false.
        /// </summary>
        public static bool Intersect(this GeoLine line, GeoPoint[] points)
        {
            int j = 0;
            int p1 = 1;
            int len = points.Length;

            while (j < len)
            {
                if (line.Intersect(
                    new GeoLine(points[j], points[p1 % len])))
                    return true;

                ++j;
                ++p1;
            }

            return false;
        }

        // Десет пъти по-бързо от
        // PolygonArea (O(n*2))
        public static double Area(this GeoPolygon poly)
        {
            //-----------------------------------------
            // >> PolygonArea           O(n*2)
            //  https://www.geomidpoint.com/calcul
            //  ator/shoelace.html
            // >> PolygonAreaQuadrantic O(n*2*n-3)
            //  https://www.omnicalculator.com/mat
            //  h/quadrilateral
            //-----------------------------------------

            var vectors = new XY[poly.Points.Length];

            GeoPoint p0 = poly.Points[0];

            for (int i = 1; i < poly.Points.Length; i++)
            {
                // Convert XY
                var p1 = poly.Points[i];

                // X and Y are surface distances from the first vertex: along the parallel at p1's
                // latitude and along the meridian at p1's longitude. Either one is skipped when
                // the difference is within EPS.
                double dLat =
                    Math.Abs(p1.Lat - p0.Lat) > GeoPoint.EPS ?
                        p1.DistanceTo(new GeoPoint(p0.Lat, p1.Lng)) :
                        0;

                double dLng =
                    Math.Abs(p1.Lng - p0.Lng) > GeoPoint.EPS ?
                        p1.DistanceTo(new GeoPoint(p1.Lat, p0.Lng)) :
                         0;

                // DistanceTo is not negative, so the sign comes from the direction: south or west
                // of the first vertex is negative.
                if (p1.Lat < p0.Lat)
                    dLat = -dLat;

                if (p1.Lng < p0.Lng)
                    dLng = -dLng;

                vectors[i] = new XY
                {
                    X = dLng,
                    Y = dLat
                };
            }

            double res = 0;

            int l = vectors.Length;
            // Shoelace sum of X_i·(Y_(i-1) − Y_(i+1)), with indices wrapping at both ends.
            // vectors[0] is (0,0). Example: offsets (0,0), (1,0), (1,1), (0,1) sum to -2, which
            // gives area 1.
            for (int i = 0; i < l; i++)
            {
                if (i == 0)
                    res += vectors[i].X *
                        (vectors[l - 1].Y - vectors[i + 1].Y);
                else if (i == l - 1)
                    res += vectors[i].X *
                        (vectors[i - 1].Y - vectors[0].Y);
                else
                    res += vectors[i].X *
                        (vectors[i - 1].Y - vectors[i + 1].Y);
            }

            return Math.Abs(res / 2);
        }

        private struct XY
        {
            public double X;
            public double Y;
        }

        public static double BearerTo(this GeoPoint p1, GeoPoint p2)
        {
            (double sinLat1, double cosLat1) = Math.SinCos(p1.Lat * D2R_1);

            (double sinLat2, double cosLat2) = Math.SinCos(p2.Lat * D2R_1);

            var dLng = (p2.Lng - p1.Lng) * D2R_1;

            (double sinDLng, double cosDLng) = Math.SinCos(dLng);

            // z and t are the x and y of the bearing.
            var z = cosLat1 * sinLat2 - sinLat1 * cosLat2 * cosDLng;
            var t = sinDLng * cosLat2;

            // Atan covers only plus or minus 90, so z < 0 adds 180 to reach the other half-plane.
            // negatedBearing is the bearing negated, in degrees.
            var negatedBearing = Math.Atan(-t / z) * R2D_1;

            if (z < 0) negatedBearing += 180;

            // Brings the value into -180 up to 180 and negates it in radians. Adding 180 first
            // keeps the dividend positive for C#'s sign-keeping %.
            var d = (negatedBearing + 180) % 360 - 180;
            d = -(d * D2R_1);

            // Wraps the angle into 0 up to 2π and converts it to degrees. Example: from Lat 0 Lng
            // 0 to Lat 0 Lng 1, z is 0, Atan(-∞) gives -90 and the result is 90.
            return (d - Math.PI * 2 * Math.Floor(d / (Math.PI * 2))) * 180 / Math.PI;
        }
    }
}
