/*
 * Looks up one graph column read model by ResponseId and returns it wrapped in an already
 * completed task.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.GraphColumns;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.GraphColumns
{
    public class GetSingleGraphCollection : IHandleSingleQuery<GetSingleQuery, GraphColumn>
    {
        private readonly IReadModelReader<GraphColumn> _reader;

        public GetSingleGraphCollection(IReadModelReader<GraphColumn> reader)
        {
            _reader = reader;
        }
        public Task<GraphColumn> HandleAsync(GetSingleQuery query, CancellationToken token = default)
        {
            // SingleOrDefault yields null when no item has this id and throws
            // InvalidOperationException when more than one does.
            var response = _reader.Get().SingleOrDefault(item => item.ResponseId == query.ResponseId);

            return Task.FromResult(response);
        }
    }
}
