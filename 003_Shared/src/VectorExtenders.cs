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
            ushort x1 = x[0], x2 = x[1], x3 = x[2], x0, x4 = x[3], x5, x6;
            x6 = x3;
            x5 = x2;
            x0 = x1;
            
            if (x0 > x5) { ushort tmp = x5; x5 = x0; x0 = tmp; }
            if (x6 > x4) { ushort tmp = x4; x4 = x6; x6 = tmp; }
            if (x0 > x6) { ushort tmp = x6; x6 = x0; x0 = tmp; }
            if (x5 > x4) { ushort tmp = x4; x4 = x5; x5 = tmp; }
            if (x5 > x6) { ushort tmp = x6; x6 = x5; x5 = tmp; }

            return asc ? Vector64.Create(x0, x5, x6, x4) : Vector64.Create(x4, x6, x5, x0);
        }

        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector64<short> Sort(this Vector64<short> x, bool asc = true)
        {
            short x1 = x[0], x2 = x[1], x3 = x[2], x0, x4 = x[3], x5, x6;
            x6 = x3;
            x5 = x2;
            x0 = x1;

            if (x0 > x5) { var tmp = x5; x5 = x0; x0 = tmp; }
            if (x6 > x4) { var tmp = x4; x4 = x6; x6 = tmp; }
            if (x0 > x6) { var tmp = x6; x6 = x0; x0 = tmp; }
            if (x5 > x4) { var tmp = x4; x4 = x5; x5 = tmp; }
            if (x5 > x6) { var tmp = x6; x6 = x5; x5 = tmp; }

            return asc ? Vector64.Create(x0, x5, x6, x4) : Vector64.Create(x4, x6, x5, x0);
        }

        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector128<int> Sort(this Vector128<int> x, bool asc = true)
        {
            int x1 = x[0], x2 = x[1], x3 = x[2], x0, x4 = x[3], x5, x6;
            x6 = x3;
            x5 = x2;
            x0 = x1;

            if (x0 > x5) { var tmp = x5; x5 = x0; x0 = tmp; }
            if (x6 > x4) { var tmp = x4; x4 = x6; x6 = tmp; }
            if (x0 > x6) { var tmp = x6; x6 = x0; x0 = tmp; }
            if (x5 > x4) { var tmp = x4; x4 = x5; x5 = tmp; }
            if (x5 > x6) { var tmp = x6; x6 = x5; x5 = tmp; }

            return asc ? Vector128.Create(x0, x5, x6, x4) : Vector128.Create(x4, x6, x5, x0);
        }

        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector128<uint> Sort(this Vector128<uint> x, bool asc = true)
        {
            uint x1 = x[0], x2 = x[1], x3 = x[2], x0, x4 = x[3], x5, x6;
            x6 = x3;
            x5 = x2;
            x0 = x1;

            if (x0 > x5) { var tmp = x5; x5 = x0; x0 = tmp; }
            if (x6 > x4) { var tmp = x4; x4 = x6; x6 = tmp; }
            if (x0 > x6) { var tmp = x6; x6 = x0; x0 = tmp; }
            if (x5 > x4) { var tmp = x4; x4 = x5; x5 = tmp; }
            if (x5 > x6) { var tmp = x6; x6 = x5; x5 = tmp; }

            return asc ? Vector128.Create(x0, x5, x6, x4) : Vector128.Create(x4, x6, x5, x0);
        }

        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector128<float> Sort(this Vector128<float> x, bool asc = true)
        {
            float x1 = x[0], x2 = x[1], x3 = x[2], x0, x4 = x[3], x5, x6;
            x6 = x3;
            x5 = x2;
            x0 = x1;

            if (x0 > x5) { var tmp = x5; x5 = x0; x0 = tmp; }
            if (x6 > x4) { var tmp = x4; x4 = x6; x6 = tmp; }
            if (x0 > x6) { var tmp = x6; x6 = x0; x0 = tmp; }
            if (x5 > x4) { var tmp = x4; x4 = x5; x5 = tmp; }
            if (x5 > x6) { var tmp = x6; x6 = x5; x5 = tmp; }

            return asc ? Vector128.Create(x0, x5, x6, x4) : Vector128.Create(x4, x6, x5, x0);
        }

        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector256<double> Sort(this Vector256<double> x, bool asc = true)
        {
            double x1 = x[0], x2 = x[1], x3 = x[2], x0, x4 = x[3], x5, x6;
            x6 = x3;
            x5 = x2;
            x0 = x1;

            if (x0 > x5) { var tmp = x5; x5 = x0; x0 = tmp; }
            if (x6 > x4) { var tmp = x4; x4 = x6; x6 = tmp; }
            if (x0 > x6) { var tmp = x6; x6 = x0; x0 = tmp; }
            if (x5 > x4) { var tmp = x4; x4 = x5; x5 = tmp; }
            if (x5 > x6) { var tmp = x6; x6 = x5; x5 = tmp; }

            return asc ? Vector256.Create(x0, x5, x6, x4) : Vector256.Create(x4, x6, x5, x0);
        }

        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector256<long> Sort(this Vector256<long> x, bool asc = true)
        {
            long x1 = x[0], x2 = x[1], x3 = x[2], x0, x4 = x[3], x5, x6;
            x6 = x3;
            x5 = x2;
            x0 = x1;

            if (x0 > x5) { var tmp = x5; x5 = x0; x0 = tmp; }
            if (x6 > x4) { var tmp = x4; x4 = x6; x6 = tmp; }
            if (x0 > x6) { var tmp = x6; x6 = x0; x0 = tmp; }
            if (x5 > x4) { var tmp = x4; x4 = x5; x5 = tmp; }
            if (x5 > x6) { var tmp = x6; x6 = x5; x5 = tmp; }

            return asc ? Vector256.Create(x0, x5, x6, x4) : Vector256.Create(x4, x6, x5, x0);
        }

        /// <summary>
        /// Sorts a vector using a sorting network (it's fast enough)
        /// </summary>
        /// <param name="x">Vector to sort</param>
        /// <param name="asc">true - ascending, false - descending</param>
        /// <returns>Sorted vector</returns>
        public static Vector256<ulong> Sort(this Vector256<ulong> x, bool asc = true)
        {
            ulong x1 = x[0], x2 = x[1], x3 = x[2], x0, x4 = x[3], x5, x6;
            x6 = x3;
            x5 = x2;
            x0 = x1;

            if (x0 > x5) { var tmp = x5; x5 = x0; x0 = tmp; }
            if (x6 > x4) { var tmp = x4; x4 = x6; x6 = tmp; }
            if (x0 > x6) { var tmp = x6; x6 = x0; x0 = tmp; }
            if (x5 > x4) { var tmp = x4; x4 = x5; x5 = tmp; }
            if (x5 > x6) { var tmp = x6; x6 = x5; x5 = tmp; }

            return asc ? Vector256.Create(x0, x5, x6, x4) : Vector256.Create(x4, x6, x5, x0);
        }
    }
}
