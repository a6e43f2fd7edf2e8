namespace SollaRix.Server.Utils.Common.CQRS;

/// <summary>
/// This interface is used to retrieve items from the ListResult<T> class 
/// without knowing the type T.
/// </summary>
public interface IListResultItem
{
    object? ObjectResult { get; }
    /// <summary>
    /// Maps an entity name to the ids of records connected to this item.
    /// </summary>
    IDictionary<string, ISet<Guid>> Connected { get; }
}
