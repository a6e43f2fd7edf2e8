/*
 * Answers a single-item query by searching every acquisition list in the read model for the one
 * whose ResponseId matches the query's.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.AcquisitionLists
{
    public class AcquisitionListSingleQuery : IHandleSingleQuery<GetSingleQuery, AcquisitionList>
    {
        private readonly IReadModelReader<AcquisitionList> _reader;

        public AcquisitionListSingleQuery(IReadModelReader<AcquisitionList> reader)
        {
            _reader = reader;
        }

        public Task<AcquisitionList> HandleAsync(GetSingleQuery query, CancellationToken token)
        {
            // SingleOrDefault returns null if nothing matches and throws if two lists share the
            // ResponseId. The result comes back as an already completed task, so the token is
            // never checked.
            return Task.FromResult(_reader.Get()
                .SingleOrDefault(item => item.ResponseId == query.ResponseId));
        }
    }
}
