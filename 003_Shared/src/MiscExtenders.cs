using System;

namespace Shared
{
    /// <summary>
    /// Implements extentions not limited to certain type or context
    /// </summary>
    public static class MiscExtenders
    {
        /// <summary>
        /// Either keeps original value if not null or returns an alternative object
        /// </summary>
        /// <typeparam name="T">Any class type</typeparam>
        /// <param name="value">Value to check for null</param>
        /// <param name="defaultValueFactory">Factory that is invoked for a default value</param>
        /// <returns>Original or default value</returns>
        public static T Or<T>(this T value, Func<T> defaultValueFactory) where T : class
        {
            // The factory runs only when value is null.
            ArgumentNullException.ThrowIfNull(defaultValueFactory);
            return value ?? defaultValueFactory();
        }

        /// <summary>
        /// Either keeps original value if not null or returns an alternative object
        /// </summary>
        /// <typeparam name="T">Any class type</typeparam>
        /// <param name="value">Value to check for null</param>
        /// <param name="defaultValue">Default value</param>
        /// <returns>Original or default value</returns>
        public static T Or<T>(this T value, T defaultValue) where T : class
        {
            return value ?? defaultValue;
        }

        /// <summary>
        /// Sets MIN and MAX boundaries for a passed value
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="value">Value to validate for MIN and MAX</param>
        /// <param name="min">Minimum value</param>
        /// <param name="max">Maximum value</param>
        /// <returns>Original value or one of the limits</returns>
        public static T Ensure<T>(this T value, T min, T max) where T : IComparable
        {
            // With min 0 and max 10, the value 15 gives 10, -3 gives 0, and 7 stays 7.
            return value.CompareTo(min) < 0 ? min : value.CompareTo(max) <= 0 ? value : max;
        }
    }
}
