/*
 * Answers a paged query for available test cells that belong to the experiment and cell group
 * named in the query, reading the available-test-cell read model.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AvailableTestCells;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.AvailableTestCells
{
    public class GetFilteredAvailableTestCellsByIds : IHandlePagedQuery<GetAvailableTestCellsByIdsQuery, AvailableTestCell>
    {
        private readonly IReadModelReader<AvailableTestCell> _availableTestCellReader;

        public GetFilteredAvailableTestCellsByIds(IReadModelReader<AvailableTestCell> availableTestCellReader)
        {
            _availableTestCellReader = availableTestCellReader;
        }

        public Task<PagedQueryResponse<AvailableTestCell>> HandleAsync(GetAvailableTestCellsByIdsQuery query, CancellationToken token)
        {
            // Passes the query itself, CellTag as the ordering key, a filter that needs both
            // AvailableInCellGroupId and AvailableInExperimentId to equal the query's ids, and the
            // token. No other field of the query is used in the filter.
            return _availableTestCellReader
                .GetResponseAsync(query,
                    cell => cell.CellTag,
                    cell => cell.AvailableInCellGroupId == query.CellGroupId &&
                            cell.AvailableInExperimentId == query.ExperimentId,
                    token);
        }
    }
}
