/*
 * Static extension helpers that split a list into runs of consecutive items sharing a runtime
 * type, run an action on each item, remove matching items in place, compare two capability lists
 * by their group-aware members, and replace invalid file-name characters. The methods are
 * independent and share no state.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SollaRix.Server.Contract;

public static class EnumerableExtensions
        {
            #region IList<IList<T>>

            /// <summary>
            /// Items of runtime types A, A, B, A give [[A, A], [B], [A]]. A later run of a type
            /// already seen stays a separate run, so the original order is kept.
            /// </summary>
            public static IList<IList<T>> SplitByTypeKeepingTheOrder<T>(this IList<T> source)
            {
                var splitedList = new List<IList<T>>();
                if (!source.Any())
                    return splitedList;

                var start = 0;
                var type = source.First().GetType();

                while (type != null)
                {
                    var subList = source.Skip(start).TakeWhile(i => i.GetType() == type).ToList();

                    splitedList.Add(subList);
                    start += subList.Count();
                    // Past the end, FirstOrDefault yields a null Type, which ends the loop.
                    type = source.Skip(start).Select(i => i.GetType()).FirstOrDefault();
                }

                return splitedList;
            }

            #endregion IList<IList<T>>

            #region IEnumerable<T>

            public static void ForEachDo<T>(this IEnumerable<T> source, Action<T> action)
            {
                // A null source does nothing instead of throwing.
                if (source == null)
                    return;

                foreach (var item in source)
                {
                    action(item);
                }
            }

            #endregion IEnumerable<T>

            #region IList<T>

            public static void RemoveWhere<T>(this IList<T> collection, Predicate<T> predicate)
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    if (predicate(collection[i]))
                    {
                        // Stepping i back rechecks the index that the next item has shifted into,
                        // so adjacent matches are all removed.
                        collection.RemoveAt(i--);
                    }
                }
            }

            #endregion IList<T>

            #region IList<ITestCellCapabilities>

            public static bool TestCellCapabilitiesEqual(this IList<ITestCellCapability> list1, IList<ITestCellCapability> list2)
            {
                var result = true;

                // A null list on either side always gives false.
                if (list1 == null || list2 == null)
                    return false;

                // Only ITestCellGroupAwareCapability items are checked, using Contains in both
                // directions, so other capability types are ignored and different duplicate counts
                // still compare equal.
                result &= list1.OfType<ITestCellGroupAwareCapability>().Aggregate(true, (current, testCellGroupAwareCapability) => current & list2.OfType<ITestCellGroupAwareCapability>().Contains(testCellGroupAwareCapability));
                result &= list2.OfType<ITestCellGroupAwareCapability>().Aggregate(true, (current, testCellGroupAwareCapability) => current & list1.OfType<ITestCellGroupAwareCapability>().Contains(testCellGroupAwareCapability));

                return result;
            }

            #endregion IList<ITestCellCapabilities>

        public static string ReplaceInvalidChars(this string filename)
        {
            // Each invalid character becomes "_", so "a:b?c" gives "a_b_c", and two invalid
            // characters in a row give "__".
            return string.Join("_", filename.Split(Path.GetInvalidFileNameChars()));
        }
    }
