/*
 * Looks up one cell group by two identifiers through the read-model reader and returns it in a
 * task that has already completed.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellsGroups
{
    public class GetSingleCellGroup : IHandleSingleQuery<GetSingleCellGroupQuery, CellGroup>
    {
        private readonly IReadModelReader<CellGroup> _reader;


        public GetSingleCellGroup(IReadModelReader<CellGroup> reader)
        {
            _reader = reader;
        }


        public Task<CellGroup> HandleAsync(GetSingleCellGroupQuery query, CancellationToken token)
        {
            // SingleOrDefault yields null when no item matches both ResponseId and ExperimentId,
            // and throws if more than one item matches.
            return Task.FromResult(_reader.Get()
                .SingleOrDefault(item => item.ResponseId == query.CellGroupId && item.ExperimentId == query.ExperimentId));
        }
    }
}
