using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Commands;

/// <summary>
/// Context for executing queries
/// </summary>
public class QueryContext<TQuery> : IExecutionContext where TQuery : IQuery
{
    /// <summary>
	/// Query
	/// </summary>
	public required TQuery Query { get; init; }
    /// <summary>
    /// Database transaction
    /// </summary>
    public required SharedTransaction Transaction { get; init; }
    /// <summary>
    /// Cancellation token
    /// </summary>
    public required CancellationToken CancellationToken { get; init; }

}
