/*
 * Looks up one picking list read model by ResponseId and returns it in an already completed task,
 * or returns null when no item matches.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.PickingList;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.PickingList
{
    /// <summary>
    /// The type is written fully qualified because, inside this namespace, the simple name
    /// PickingList resolves to the namespace itself.
    /// </summary>
    public class PickingListSingleQuery : IHandleSingleQuery<GetSingleQuery, Contract.Contexts.ExperimentContext.Queries.PickingList.PickingList>
    {
        private readonly IReadModelReader<Contract.Contexts.ExperimentContext.Queries.PickingList.PickingList> _reader;

        public PickingListSingleQuery(IReadModelReader<Contract.Contexts.ExperimentContext.Queries.PickingList.PickingList> reader)
        {
            _reader = reader;
        }
        public Task<Contract.Contexts.ExperimentContext.Queries.PickingList.PickingList> HandleAsync(GetSingleQuery query, CancellationToken token = default)
        {
            // SingleOrDefault throws if more than one item has this id.
            var response = _reader.Get().SingleOrDefault(item => item.ResponseId == query.ResponseId);

            return Task.FromResult(response);
        }
    }
}
