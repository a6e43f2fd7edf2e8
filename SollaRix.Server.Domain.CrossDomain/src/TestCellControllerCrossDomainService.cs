using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.CrossDomain;

/// <summary>
/// Gives the test cell bounded context access to the controller bounded context: it looks up the channel a test cell
/// is assigned to and unassigns test cells from their channels through the command executor.
/// </summary>
public class TestCellControllerCrossDomainService(ICommandExecutor executor) : ITestCellControllerCrossDomainService
{
    /// <summary>
    /// Lookup runs with CancellationToken.None, so it cannot be cancelled; a null result means the
    /// cell has no channel.
    /// </summary>
    public async Task<ChannelReferenceDto?> GetChannelReferenceAsync(string cellTag)
    {
        var reference = await executor
            .ExecuteQueryAsync<GetChannelForTestCellQuery, SingleResult<ChannelReferenceDto>>(new GetChannelForTestCellQuery(cellTag), CancellationToken.None)
            .ConfigureAwait(false);

        return reference.Result;
    }

    /// <summary>
    /// Each cell is processed in turn; the first failing unassign throws and leaves the remaining
    /// cells assigned.
    /// </summary>
    public async Task UnassignAsync(IEnumerable<string> testCellTags, ICommandContext context)
    {
        foreach (var testCellTag in testCellTags)
        {
            var reference = await executor
                .ExecuteQueryAsync<GetChannelForTestCellQuery, SingleResult<ChannelReferenceDto>>(new GetChannelForTestCellQuery(testCellTag), context.CancellationToken)
                .ConfigureAwait(false);

            // Cells without a channel are skipped, so unassigning an already free cell is not an
            // error.
            if (reference.Result is null)
            {
                continue;
            }

            // Runs as a child of the caller's command context, so it shares that context and its
            // cancellation token.
            var result = await executor.ExecuteChildCommandAsync(
                new UnassignTestCellFromChannelCommand
                {
                    ControllerId = reference.Result.ControllerId,
                    ChannelId = reference.Result.ChannelId
                }, context).ConfigureAwait(false);

            result.ThrowOnError("Unassign test cell from channel");
        }
    }
}
