/*
 * Answers a paged query over script composers, ordered by name, and leaves out every composer
 * whose IsExperimentComposer flag is true. When the query carries filter text, it also keeps only
 * composers whose name or description contains that text, compared case-insensitively by lowering
 * both sides.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Composers;

public class GetFilteredScriptComposer :
	IHandlePagedQuery<GetFilteredQuery, ScriptComposer>
{
	private readonly IReadModelReader<ScriptComposer> _reader;

	public GetFilteredScriptComposer(IReadModelReader<ScriptComposer> reader) => _reader = reader;

	public async Task<PagedQueryResponse<ScriptComposer>> HandleAsync(
		GetFilteredQuery query,
		CancellationToken                token)
	{
		PagedQueryResponse<ScriptComposer> response;
		// A null or empty filter takes the else branch, so no text test runs and every
		// non-experiment composer can appear in the page.
		if (!string.IsNullOrEmpty(query.Filter))
		{

			response = await _reader.GetResponseAsync(
								 query,
								 item => item.Name,
								 item => (item.Name.ToLower().Contains(query.Filter.ToLower()) ||
										  item.Description.ToLower().Contains(query.Filter.ToLower())) &&
										 item.IsExperimentComposer == false,
								 token).ConfigureAwait(false);
		}
		else
		{
			response = await _reader.GetResponseAsync(
								 query,
								 item => item.Name,
								 item => item.IsExperimentComposer == false,
								 token).ConfigureAwait(false);
		}

		return response;
	}
}
