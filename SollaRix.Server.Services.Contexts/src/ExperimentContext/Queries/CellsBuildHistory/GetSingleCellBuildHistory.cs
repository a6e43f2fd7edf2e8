/*
 * Returns the cell build history whose ResponseId equals the query's ResponseId, or null when no
 * such record exists. The lookup runs synchronously, and its result is wrapped in a completed
 * task.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsBuildHistory;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellsBuildHistory
{
    public class GetSingleCellBuildHistory : IHandleSingleQuery<GetSingleQuery, CellBuildHistory>
    {
        private readonly IReadModelReader<CellBuildHistory> _reader;

        public GetSingleCellBuildHistory(IReadModelReader<CellBuildHistory> reader)
        {
            _reader = reader;
        }

        public Task<CellBuildHistory> HandleAsync(GetSingleQuery query, CancellationToken token)
            => Task.FromResult(_reader.Get().SingleOrDefault(item => item.ResponseId == query.ResponseId));
        
    }
    
}
