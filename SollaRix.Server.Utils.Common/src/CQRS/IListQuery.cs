using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Utils.Common.CQRS
{
    /// <summary>
    /// The representation of a safe request to the backend. Is connected to a class implementing <see cref="IQueryHandler{TQuery, TQueryResult}"/> which performs the action for this command and returns the <see cref="ListResult{T}"/>. 
    /// </summary>
    /// <remarks>
    /// Implementors must manually create a class inheriting from this interface, implementing the required methods. 
    /// Using a Source Generator, those are created automatically on a build of the project. If you implemented a query, only build the project you are trying to use it in.
    /// Otherwise, it might be the case that not all queryhandler information is complete.
    /// </remarks>
    public interface IListQuery
    {
        /// <summary>
        /// Builds the single query for one entity id, so a list entry can be addressed by its own
        /// query.
        /// </summary>
        IQuery CreateSingleQuery(Guid id);

        /// <summary>
        /// Opt out of notification to this list query.
        /// </summary>
        public bool IsInterestedIn(IQueryContext context)
        {
            // Default is true, so list queries are notified of every context unless they override
            // this.
            return true;
        }
    }

    public interface IListQuery<T> : IQuery<ListResult<T>>, IListQuery
        where T : IServerDto
    {
        /// <summary>
        /// Gives the id under which a listed item's connected records are tracked.
        /// </summary>
        Guid GetIdForModel(T model);
    }

    public static class ListQueryExtensions
    {
        public static ListResult<T> ToListResult<T>(this T[] items) => items;

        public static ListResultItem<T> ToListResultItem<T>(this T item)
        {
            return new ListResultItem<T>()
            {
                Result = item
            };
        }

        /// <summary>
        /// Mark as connected - convention when using multiple entities in a single results
        /// </summary>
        public static ListResultItem<T> WithConnected<T>(this ListResultItem<T> result, string entity, Guid id)
        {
            // Creates the set for an entity on first use; being a HashSet, adding the same id
            // twice keeps one entry.
            result.Connected.TryGetValueOrCreate(entity, () => new HashSet<Guid>()).Add(id);

            return result;
        }

        /// <summary>
        /// A null id adds nothing and does not create an empty entry for the entity.
        /// </summary>
        public static ListResultItem<T> WithConnected<T>(this ListResultItem<T> result, string entity, Guid? id)
        {
            return id.HasValue ? result.WithConnected(entity, id.Value) : result;
        }

        /// <inheritdoc cref="WithConnected{T}(ListResultItem{T}, string, Guid)"/>
        public static ListResultItem<T> WithConnected<T>(this ListResultItem<T> result, string entity, IEnumerable<Guid> ids)
        {
            // Merges into any ids already held for this entity; duplicates collapse and an empty
            // sequence only ensures the set exists.
            result.Connected.TryGetValueOrCreate(entity, () => new HashSet<Guid>()).UnionWith(ids);

            return result;
        }

        /// <summary>
        /// Mark as connected with ignoring null ids
        /// </summary>
        public static ListResultItem<T> WithConnected<T>(this ListResultItem<T> result, string entity, IEnumerable<Guid?>? ids)
        {
            // A null sequence leaves the item unchanged, without creating an entry for the entity.
            if (ids != null)
            {
                // Null entries are dropped before forwarding to the non-nullable overload, e.g.
                // {a, null, b} becomes {a, b}.
                return result.WithConnected(entity, ids.Where(i => i != null).Select(i => i!.Value));
            }
            else
            {
                return result;
            }
        }
    }
}
