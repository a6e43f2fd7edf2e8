/*
 * Looks up one script composer in the read model by ResponseId and returns it synchronously inside
 * a completed task. SingleOrDefault yields null when nothing matches and throws if more than one
 * item shares the id.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Composers;

public class GetSingleScriptComposer :
	IHandleSingleQuery<GetSingleQuery, ScriptComposer>
{
	private readonly IReadModelReader<ScriptComposer> _reader;

	public GetSingleScriptComposer(
		IReadModelReader<ScriptComposer> reader) => _reader = reader;

	public Task<ScriptComposer> HandleAsync(
		GetSingleQuery query,
		CancellationToken              token) =>
		Task.FromResult(_reader.Get().SingleOrDefault(item => item.ResponseId == query.ResponseId));
}
