namespace SollaRix.Server.Utils.Common.CQRS;

/// <summary>
/// This interface is used to retrieve a single item from the SingleResult<T> class 
/// without knowing the type T.
/// </summary>
public interface ISingleResult
{
    object? ObjectResult { get; }
    /// <summary>
    /// Maps an entity name to the ids of records connected to the result.
    /// </summary>
    IDictionary<string, ISet<Guid>> Connected { get; }
}
