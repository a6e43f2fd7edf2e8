using System;
using System.Collections.Generic;
using System.Linq;

namespace SollaRix.Server.Utils.Common.Extensions
{
    public static class DictionaryExtensions
    {
        public static TVal TryGetValueOrDefault<TKey, TVal>(this IDictionary<TKey, TVal> dict, TKey key, TVal defaultVal)
        {
            // Only a missing key gives defaultVal; a key stored with any value, even a default
            // one, returns the stored value.
            return dict.TryGetValue(key, out TVal val) ? val : defaultVal;
        }

        public static TVal TryGetValueOrNull<TKey, TVal>(this IDictionary<TKey, TVal> dict, TKey key) where TVal : class
        {
            return dict.TryGetValue(key, out TVal val) ? val : null;
        }

        public static TVal TryGetValueOrCreate<TKey, TVal>(this IDictionary<TKey, TVal> dict, TKey key, Func<TVal> creator) where TVal : class
        {
            // A key present with a null value counts as found, so null is returned and creator is
            // not called.
            if (dict.TryGetValue(key, out TVal val))
                return val;

            // creator runs only on a miss, and its result, even null, is stored and returned.
            val = creator();
            dict[key] = val;
            return val;
        }

        public static Dictionary<TKey, TValue> Subset<TKey, TValue>(this Dictionary<TKey, TValue> source, TKey[] keysToSelect)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (keysToSelect == null)
                throw new ArgumentNullException(nameof(keysToSelect));

            //---- Create new dictionary from key or values that have been specified ----//
            return source.Where(kvp => keysToSelect.Contains(kvp.Key)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        }

        /// <summary>
        /// Provides subset of the source Dictionary where keysToSelect expression produces true.
        /// </summary>
        /// <typeparam name="TKey">Type of the keys in the source Dictionary.</typeparam>
        /// <typeparam name="TValue">Type of the values in the source Dictionary.</typeparam>
        /// <param name="source">The source Dictionary.</param>
        /// <param name="keysToSelect">A lambda expression that has a Dictionary key as input and returns a boolean value.</param>
        /// <returns>Subset of the source Dictionary where keysToSelect expression produces true.</returns>
        public static Dictionary<TKey, TValue> Subset<TKey, TValue>(this Dictionary<TKey, TValue> source, Func<TKey, bool> keysToSelect)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (keysToSelect == null)
                throw new ArgumentNullException(nameof(keysToSelect));

            //---- Create new dictionary from key or values that have been specified ----//
            return source.Where(kvp => keysToSelect(kvp.Key)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        }
    }
}
