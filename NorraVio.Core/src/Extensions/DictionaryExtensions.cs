using System;
using System.Collections.Generic;
using System.Linq;

namespace NorraVio.Core.Extensions
{
    public static class DictionaryExtensions
    {
        public static TVal? TryGetValueOrNull<TKey, TVal>(this IDictionary<TKey, TVal> dict, TKey key) where TVal : class
        {
            TVal tmpVal;

            // A missing key and a stored null both give null.
            return !dict.TryGetValue(key, out tmpVal) ? null : tmpVal;
        }

        public static TVal TryGetValueOrDefault<TKey, TVal>(this IDictionary<TKey, TVal> dict, TKey key, TVal defaultVal)
        {
            TVal tmpVal;

            return !dict.TryGetValue(key, out tmpVal) ? defaultVal : tmpVal;
        }

        public static TVal TryGetValueOrCreate<TKey, TVal>(this IDictionary<TKey, TVal> dict, TKey key, Func<TVal> creator) where TVal : class
        {
            TVal tmpVal;

            if (dict.TryGetValue(key, out tmpVal))
            {
                return tmpVal;
            }

            // creator runs only on a miss; its result is stored under key, so later lookups return
            // the same instance.
            return dict[key] = creator();
        }

        /// <summary>
        /// Creates a subset of the dictionary containing only the specified keys.
        /// </summary>
        /// <typeparam name="TKey">Type of the keys in the dictionary.</typeparam>
        /// <typeparam name="TValue">Type of the values in the dictionary.</typeparam>
        /// <param name="source">Source dictionary.</param>
        /// <param name="keysToSelect">The keys to select.</param>
        /// <returns>A new dictionary containing only the specified keys.</returns>
        public static Dictionary<TKey, TValue> Subset<TKey, TValue>(this Dictionary<TKey, TValue> source, TKey[] keysToSelect)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (keysToSelect == null)
                throw new ArgumentNullException(nameof(keysToSelect));

            // Keys absent from source are skipped. Matching uses TKey's default equality, not the
            // comparer source was built with, and the result uses the default comparer too.
            return source
                .Where(kvp => keysToSelect.Contains(kvp.Key))
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }
    }
}
