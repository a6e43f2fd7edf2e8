namespace SollaRix.Server.Contract.Extensions
{
    public static class LinqExtensions
    {
        /// <summary>
        ///     Useful instead of All when you want to use SetEquals instead of == (Enumerable.All cannot handle SetEquals)
        /// </summary>
        public static bool Has<T>(this IEnumerable<T> list, Func<T, bool> any, Func<T, bool> allOther)
        {
            return list.All(i => any(i) || allOther(i));
        }
    }
}
