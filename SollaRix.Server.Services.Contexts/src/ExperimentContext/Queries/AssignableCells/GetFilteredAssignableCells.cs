/*
 * Answers a paged query for the cells that can be shown for one cell group of an experiment. The
 * group is loaded first, and Single makes the query throw if the group is not found. The reader
 * then filters and pages the cells. Each cell on the returned page is stamped with the group's
 * nominal temperature.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AssignableCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.AssignableCells
{
    public class GetFilteredAssignableCells :
        IHandlePagedQuery<GetAssignableCellsQuery, AssignableCell>
    {
        private readonly IReadModelReader<AssignableCell> _cellsReader;
        private readonly IReadModelReader<CellGroup> _cellGroupReader;

        public GetFilteredAssignableCells(
            IReadModelReader<AssignableCell> cellsReader,
            IReadModelReader<CellGroup> cellGroupReader)
        {
            _cellsReader = cellsReader;
            _cellGroupReader = cellGroupReader;
        }

        public async Task<PagedQueryResponse<AssignableCell>> HandleAsync(GetAssignableCellsQuery query, CancellationToken token)
        {
            var cellGroup = _cellGroupReader.Get().Single(item => item.ExperimentId == query.AggregateId
                                                                                && item.ResponseId == query.CellGroupId);
            // Keeps cells already assigned to this experiment and group, plus any cell with an
            // empty ExperimentId. The non-short-circuit | gives the same result as || for these
            // booleans. The device-name and channel-name selectors are passed on to
            // GetResponseAsync together with the query.
            var response = await _cellsReader
               .GetResponseAsync(query,
               item => item.DeviceName,
               item => item.ChannelName,
               item => (item.ExperimentId == query.AggregateId && item.CellGroupId == query.CellGroupId) | item.ExperimentId == Guid.Empty,
               token)
                .ConfigureAwait(false);
            // Only the returned page is stamped, so each item gets the same value. For example, a
            // group nominal temperature of 25 gives CellGroupTemperature 25m.
            foreach(var item in response.Responses)
            {
                item.CellGroupTemperature = Convert.ToDecimal(cellGroup.Temperature.NominalTemperature);
            }
            return response; 
        }
    }
}
