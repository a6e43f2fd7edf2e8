/*
 * Answers a paged query for the composer rows of one experiment's cell group, ordered by
 * PositionInList and optionally narrowed to names that contain the filter text regardless of
 * letter case.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentComposers;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using MediatR;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExperimentComposers
{
    public class GetFilteredExperimentComposers : IHandlePagedQuery<GetComposerFilteredQuery, ExperimentComposer>
	{
		private readonly IReadModelReader<ExperimentComposer> _reader;

		public GetFilteredExperimentComposers(IReadModelReader<ExperimentComposer> reader)
		{
			_reader = reader;
		}

		public async Task<PagedQueryResponse<ExperimentComposer>> HandleAsync(GetComposerFilteredQuery query, 
			CancellationToken token)
		{
			PagedQueryResponse<ExperimentComposer> result;
			// A null or empty filter adds no name condition, so every row of the cell group is
			// paged.
			if (!string.IsNullOrEmpty(query.Filter))
            {
                // Both sides are lower-cased before Contains, so the filter "Mix" matches a
                // composer named "premixer". Paging is driven by the query passed to
                // GetResponseAsync.
                result = await _reader.GetResponseAsync(query, item => item.PositionInList,
                        item =>
                        item.ExperimentId == query.ExperimentId && item.CellGroupId == query.CellGroupId &&
                                                                  item.Name.ToLower().Contains(query.Filter.ToLower()), token)
                    .ConfigureAwait(false);
			}
			else
			{
                result = await _reader.GetResponseAsync(query, item => item.PositionInList,
                        item =>
                                    item.ExperimentId == query.ExperimentId && item.CellGroupId == query.CellGroupId, token)
                     .ConfigureAwait(false);
			}

            return result;
		}
    }
}
