/*
 * Returns the running-scripts read model for one experiment by matching each item's ResponseId
 * against the query's ExperimentId. The lookup runs synchronously and is wrapped in a completed
 * task. The result is null when no item matches, and SingleOrDefault throws if several items share
 * the id.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExperimentCellGrids;

public class GetExperimentCellRunningScripts :
	IHandleSingleQuery<ExperimentCellRunningScriptsQuery, ExperimentCellRunningScripts>
{
	private readonly IReadModelReader<ExperimentCellRunningScripts> _experimentCellRunningScriptsReader;

	public GetExperimentCellRunningScripts(
		IReadModelReader<ExperimentCellRunningScripts> experimentCellRunningScriptsReader) =>
		_experimentCellRunningScriptsReader = experimentCellRunningScriptsReader;

	#region Implementation of IQueryHandler

	public Task<ExperimentCellRunningScripts> HandleAsync(
		ExperimentCellRunningScriptsQuery query,
		CancellationToken                 token) =>
		Task.FromResult(_experimentCellRunningScriptsReader.Get()
						.SingleOrDefault(item => item.ResponseId == query.ExperimentId));

	#endregion
}
