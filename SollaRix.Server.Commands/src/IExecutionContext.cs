/*
 * Transaction and cancellation token common to command and query contexts.
 */
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Commands;

public interface IExecutionContext
{
    SharedTransaction Transaction { get; init; }
    CancellationToken CancellationToken { get; init; }
}
