/*
 * Returns one field list read model by its response id.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.FieldLists;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.FieldLists
{
    public class GetSingleFieldList : IHandleSingleQuery<GetSingleQuery, FieldList>
    {
        private readonly IReadModelReader<FieldList> _reader;

        public GetSingleFieldList(IReadModelReader<FieldList> reader)
        {
            _reader = reader;
        }

        public Task<FieldList> HandleAsync(GetSingleQuery query, CancellationToken token)
        {
            // Runs synchronously and wraps the result in a completed task; SingleOrDefault gives
            // null when no model matches and throws if more than one does.
            return Task.FromResult(_reader.Get().SingleOrDefault(item => item.ResponseId == query.ResponseId));
        }
    }
}
