using System.Runtime.Intrinsics;
using System.Security.Cryptography;

namespace Shared
{
    /// <summary>
    /// Implements extentions to Vector type
    /// </summary>
    public static class VectorExtenders
    {
        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector64<ushort> Sort(this Vector64<ushort> x, bool asc = true)
        {
            // Five compare-exchange steps sort four lanes. The first two steps order each pair,
            // the next two put the minimum in a and the maximum in d, and the last orders the
            // middle two. Example: (4,3,2,1) becomes (1,2,3,4).
            ushort a = x[0], b = x[1], c = x[2], d = x[3];
            
            if (a > b) { ushort tmp = b; b = a; a = tmp; }
            if (c > d) { ushort tmp = d; d = c; c = tmp; }
            if (a > c) { ushort tmp = c; c = a; a = tmp; }
            if (b > d) { ushort tmp = d; d = b; b = tmp; }
            if (b > c) { ushort tmp = c; c = b; b = tmp; }

            // Descending is the ascending result in reverse lane order.
            return asc ? Vector64.Create(a, b, c, d) : Vector64.Create(d, c, b, a);
        }

        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector64<short> Sort(this Vector64<short> x, bool asc = true)
        {
            short a = x[0], b = x[1], c = x[2], d = x[3];

            if (a > b) { var tmp = b; b = a; a = tmp; }
            if (c > d) { var tmp = d; d = c; c = tmp; }
            if (a > c) { var tmp = c; c = a; a = tmp; }
            if (b > d) { var tmp = d; d = b; b = tmp; }
            if (b > c) { var tmp = c; c = b; b = tmp; }

            return asc ? Vector64.Create(a, b, c, d) : Vector64.Create(d, c, b, a);
        }

        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector128<int> Sort(this Vector128<int> x, bool asc = true)
        {
            // Vector128<int> has exactly four lanes, so the four-input network covers all of them.
            int a = x[0], b = x[1], c = x[2], d = x[3];

            if (a > b) { var tmp = b; b = a; a = tmp; }
            if (c > d) { var tmp = d; d = c; c = tmp; }
            if (a > c) { var tmp = c; c = a; a = tmp; }
            if (b > d) { var tmp = d; d = b; b = tmp; }
            if (b > c) { var tmp = c; c = b; b = tmp; }

            return asc ? Vector128.Create(a, b, c, d) : Vector128.Create(d, c, b, a);
        }

        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector128<uint> Sort(this Vector128<uint> x, bool asc = true)
        {
            uint a = x[0], b = x[1], c = x[2], d = x[3];

            if (a > b) { var tmp = b; b = a; a = tmp; }
            if (c > d) { var tmp = d; d = c; c = tmp; }
            if (a > c) { var tmp = c; c = a; a = tmp; }
            if (b > d) { var tmp = d; d = b; b = tmp; }
            if (b > c) { var tmp = c; c = b; b = tmp; }

            return asc ? Vector128.Create(a, b, c, d) : Vector128.Create(d, c, b, a);
        }

        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector128<float> Sort(this Vector128<float> x, bool asc = true)
        {
            // Every comparison with NaN is false, so a NaN is never swapped and its output
            // position depends on where it started.
            float a = x[0], b = x[1], c = x[2], d = x[3];

            if (a > b) { var tmp = b; b = a; a = tmp; }
            if (c > d) { var tmp = d; d = c; c = tmp; }
            if (a > c) { var tmp = c; c = a; a = tmp; }
            if (b > d) { var tmp = d; d = b; b = tmp; }
            if (b > c) { var tmp = c; c = b; b = tmp; }

            return asc ? Vector128.Create(a, b, c, d) : Vector128.Create(d, c, b, a);
        }

        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector256<double> Sort(this Vector256<double> x, bool asc = true)
        {
            // Vector256<double> holds four lanes. As with float, NaN lanes are never moved by the
            // swaps.
            double a = x[0], b = x[1], c = x[2], d = x[3];

            if (a > b) { var tmp = b; b = a; a = tmp; }
            if (c > d) { var tmp = d; d = c; c = tmp; }
            if (a > c) { var tmp = c; c = a; a = tmp; }
            if (b > d) { var tmp = d; d = b; b = tmp; }
            if (b > c) { var tmp = c; c = b; b = tmp; }

            return asc ? Vector256.Create(a, b, c, d) : Vector256.Create(d, c, b, a);
        }

        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector256<long> Sort(this Vector256<long> x, bool asc = true)
        {
            // Vector256<long> has four 64-bit lanes, all of which this same network sorts.
            long a = x[0], b = x[1], c = x[2], d = x[3];

            if (a > b) { var tmp = b; b = a; a = tmp; }
            if (c > d) { var tmp = d; d = c; c = tmp; }
            if (a > c) { var tmp = c; c = a; a = tmp; }
            if (b > d) { var tmp = d; d = b; b = tmp; }
            if (b > c) { var tmp = c; c = b; b = tmp; }

            return asc ? Vector256.Create(a, b, c, d) : Vector256.Create(d, c, b, a);
        }

        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector256<ulong> Sort(this Vector256<ulong> x, bool asc = true)
        {
            ulong a = x[0], b = x[1], c = x[2], d = x[3];

            if (a > b) { var tmp = b; b = a; a = tmp; }
            if (c > d) { var tmp = d; d = c; c = tmp; }
            if (a > c) { var tmp = c; c = a; a = tmp; }
            if (b > d) { var tmp = d; d = b; b = tmp; }
            if (b > c) { var tmp = c; c = b; b = tmp; }

            return asc ? Vector256.Create(a, b, c, d) : Vector256.Create(d, c, b, a);
        }
    }
}
