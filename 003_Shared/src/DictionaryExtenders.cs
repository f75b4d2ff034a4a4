using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared
{
    /// <summary>
    /// Implements extentions to Dictionary type
    /// </summary>
    public static class DictionaryExtenders
    {
        /// <summary>
        /// Decides what MergeFrom and MergeToNew do when a key already exists in the target. Both
        /// methods default to Skip.
        /// </summary>
        public enum MergeMode
        {
            /// <summary>
            /// Skip existing elements
            /// </summary>
            Skip, 
            /// <summary>
            /// Replace value with the one from the source dictionary
            /// </summary>
            Replace
        }

        /// <summary>
        /// Tries to add the a new key and value and return updated Dictionary
        /// </summary>
        /// <typeparam name="K">Key type</typeparam>
        /// <typeparam name="V">Value type</typeparam>
        /// <param name="dict">A dictionary to update</param>
        /// <param name="key">New key</param>
        /// <param name="value">New value</param>
        /// <returns>The dictionary that was passed in (including the proposed new value unless it collided).</returns>
        public static Dictionary<K, V> With<K, V>(this Dictionary<K, V> dict, K key, V value)
        {
            ArgumentNullException.ThrowIfNull(dict);
            // TryAdd leaves an existing key's value untouched. The same instance is mutated and
            // returned so calls can be chained.
            dict.TryAdd(key, value);
            return dict;
        }

        /// <summary>
        /// Converts a Dictionary to NULL in case it's empty
        /// </summary>
        /// <typeparam name="K">Key type</typeparam>
        /// <typeparam name="V">Value type</typeparam>
        /// <param name="dict">Source</param>
        /// <returns>Instance or NULL</returns>
        public static Dictionary<K, V> OrNull<K, V>(this Dictionary<K, V> dict)
        {
            // Null and empty both give null. A non-empty dictionary is returned as the same
            // instance, not a copy.
            return dict is null || dict.Count == 0 ? null : dict;
        }

        /// <summary>
        /// Merges one Dictionary intance into the other
        /// </summary>
        /// <typeparam name="K">Key type</typeparam>
        /// <typeparam name="V">Value type</typeparam>
        /// <param name="target">Source</param>
        /// <param name="source">Source to merge into the target</param>
        /// <param name="mode">Merge mode selector</param>
        public static Dictionary<K, V> MergeFrom<K, V>(this Dictionary<K, V> target, Dictionary<K, V> source, MergeMode mode = MergeMode.Skip) 
        { 
            ArgumentNullException.ThrowIfNull(target);
            ArgumentNullException.ThrowIfNull(source);

            // The target is changed in place and returned. Keys are matched with the target's
            // comparer.
            foreach (var x in source)
                if (target.ContainsKey(x.Key))
                {
                    // Replace overwrites the value in place. Skip keeps the target's existing
                    // value.
                    if (mode != MergeMode.Skip)
                        target[x.Key] = x.Value;
                }
                else
                    target.Add(x.Key, x.Value);

            return target;
        }

        /// <summary>
        /// Merges one Dictionary intance into the other creating new intance. The target isn't affected
        /// </summary>
        /// <typeparam name="K">Key type</typeparam>
        /// <typeparam name="V">Value type</typeparam>
        /// <param name="target">Source</param>
        /// <param name="source">Source to merge into the target</param>
        /// <param name="mode">Merge mode selector</param>
        public static Dictionary<K, V> MergeToNew<K, V>(this Dictionary<K, V> target, Dictionary<K, V> source, MergeMode mode = MergeMode.Skip)
        {
            ArgumentNullException.ThrowIfNull(target);
            ArgumentNullException.ThrowIfNull(source);

            // Passing target.Comparer keeps its key equality (for example case-insensitive) in the
            // copy before merging.
            return new Dictionary<K, V>(target, target.Comparer).MergeFrom(source, mode);
        }

        /// <summary>
        /// Joins two Dictionary by a key value. Only mating keys are left 
        /// </summary>
        /// <typeparam name="K">Key type</typeparam>
        /// <typeparam name="V1">First value type</typeparam>
        /// <typeparam name="V2">Second value type</typeparam>
        /// <typeparam name="R">Resulting value type</typeparam>
        /// <param name="inner">First source</param>
        /// <param name="outer">Second source</param>
        /// <param name="itemFactory">A Dictionary output element factory</param>
        public static Dictionary<K, R> Join<K, V1, V2, R>(this Dictionary<K, V1> inner, Dictionary<K, V2> outer, Func<K, V1, V2, R> itemFactory)
        {
            ArgumentNullException.ThrowIfNull(inner);
            ArgumentNullException.ThrowIfNull(outer);
            ArgumentNullException.ThrowIfNull(itemFactory);

            // Capacity is sized to inner because the result can never hold more keys. The result
            // uses the default comparer for K, not inner's or outer's.
            var res = new Dictionary<K, R>(inner.Count);
            // Result order follows inner. Keys missing from outer are dropped.
            foreach (var p in inner)
                if (outer.TryGetValue(p.Key, out V2? v))
                    res.Add(p.Key, itemFactory(p.Key, p.Value, v));

            return res;
        }
    }
}
