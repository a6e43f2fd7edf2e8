/*
 * Counts the ComposerStepInitialized events stored for one composer aggregate, named by the
 * query's ResponseId. It reads the aggregate's full event history from the repository rather than
 * from a read model.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Composers;

public class GetNumberOfStepInitializedEvents :
	IHandleSingleQuery<GetSingleQuery, NumberOfStepInitializedEvents>
{
	private readonly IAggregateRepository _repository;

	public GetNumberOfStepInitializedEvents(
		IAggregateRepository repository) => _repository = repository;

	#region IHandleSingleQuery<GetSingleQuery,NumberOfStepInitializedEvents>
	public async Task<NumberOfStepInitializedEvents> HandleAsync(
		GetSingleQuery  query,
		CancellationToken                token)
	{
		// Count starts at -1 so a missing aggregate can be told apart from one with zero step
		// events; the ResponseId is echoed back in both cases.
		var result = new NumberOfStepInitializedEvents { Count = -1, ResponseId = query.ResponseId};
		if (!await _repository.ExistsAsync<ComposerAggregate>(query.ResponseId)
							  .ConfigureAwait(false))
		{
			return result;
		}

		var eventsList =
			await _repository.GetAllEventsAsync<ComposerAggregate>(query.ResponseId).ConfigureAwait(false);

		// Only events of this type or its subtypes are counted; every other event in the history
		// is ignored.
		result.Count = eventsList.OfType<ComposerStepInitialized>().Count();

		
		return result;
	}
	#endregion
}
