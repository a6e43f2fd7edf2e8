/*
 * Looks up the cells composition for one cell group in one experiment by matching the
 * composition's ResponseId against the query's CellGroupId. It also checks ExperimentId, so the
 * same group id stored under another experiment is not returned. It returns null when nothing
 * matches, wrapped in a completed task.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsCompositions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellsCompositions
{
    public class GetSingeCellsComposition : IHandleSingleQuery<GetSingleCellsCompositionQuery, CellsComposition>
    {
        private readonly IReadModelReader<CellsComposition> _reader;

        public GetSingeCellsComposition(IReadModelReader<CellsComposition> reader)
        {
            _reader = reader;
        }

        public Task<CellsComposition> HandleAsync(GetSingleCellsCompositionQuery query, CancellationToken token)
            => Task.FromResult(_reader.Get().SingleOrDefault(item => item.ResponseId == query.CellGroupId &&
                                                                     item.ExperimentId == query.ExperimentId));
        
    }
    
}
