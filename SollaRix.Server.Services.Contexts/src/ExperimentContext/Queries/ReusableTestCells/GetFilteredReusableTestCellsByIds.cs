/*
 * Answers a paged query for the reusable test cells that a given experiment's cell group can show.
 * It hands the read-model reader the query, two item selectors and a filter, and returns the
 * reader's paged response unchanged. A cell passes the filter in one of two cases: it is currently
 * assigned to exactly this experiment and cell group, or it is assigned to nothing and has a
 * recorded experiment finish time.
 */
using System.Threading;
using System.Threading.Tasks;

using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ReusableTestCells
{
    public class GetFilteredReusableTestCellsByIds
        : IHandlePagedQuery<GetReusableTestCellsForCellGroupQuery,
            ReusableTestCell>
    {
        private readonly IReadModelReader<ReusableTestCell> _reusableCellsReader;

        public GetFilteredReusableTestCellsByIds(
            IReadModelReader<ReusableTestCell> reusableCellsReader)
        {
            _reusableCellsReader = reusableCellsReader;
        }

        public Task<PagedQueryResponse<ReusableTestCell>> HandleAsync(GetReusableTestCellsForCellGroupQuery query, CancellationToken token)
        {
            // Example: a cell whose experiment has started has its finish time at MinValue, so it
            // matches only through its own experiment and group. Once that experiment stops, its
            // current ids become Guid.Empty and a real finish time is set. It then matches the
            // second branch for every experiment and group.
            return _reusableCellsReader.GetResponseAsync(
                query,
                item => item.ExperimentName,
                item => item.CellGroupName,
                item =>
                    (item.CurrentExperimentId == query.ExperimentId &&
                     item.CurrentCellGroupId == query.CellGroupId) ||
                    (item.CurrentExperimentId == System.Guid.Empty &&
                     item.CurrentCellGroupId == System.Guid.Empty &&
                     item.ExperimentFinishedTime != System.DateTimeOffset.MinValue),
                token);
        }
    }
}
