/*
 * Holds a current value beside a previous one in a generic container with public, writable fields,
 * plus non-generic Create helpers that infer T from their arguments.
 */
namespace SollaRix.Server.Contract
{
    public class SortedPair<T>
    {
        public T Current;
        public T Previous;

        public SortedPair(T current, T previous)
        {
            Current = current;
            Previous = previous;
        }

        /// <summary>
        /// Previous is set to default(T), so null for reference types or 0 for int.
        /// </summary>
        public SortedPair(T current)
         : this(current, default(T)) { }

        public SortedPair()
            : this(default(T), default(T)) { }
    }

    public class SortedPair
    {
        public static SortedPair<T> Create<T>(T current, T previous)
        {
            return new SortedPair<T>(current, previous);
        }
        public static SortedPair<T> Create<T>(T current)
        {
            return new SortedPair<T>(current);
        }
        /// <summary>
        /// T cannot be inferred here and must be given explicitly; both fields start as default(T).
        /// </summary>
        public static SortedPair<T> Create<T>()
        {
            return new SortedPair<T>();
        }
    }
}
