/*
 * Answers paged cell assignment queries for one cell group of one experiment, with an optional
 * filter on the cell tag. HandleAsync picks one of two predicates and passes it to the reader with
 * the query, a CellTag selector and the cancellation token. Paging details travel inside the query
 * object unchanged.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsAssignment;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellsAssignment
{
    public class GetFilteredCellsAssignment : IHandlePagedQuery<GetCellsAssignmentQuery, CellAssignment>
    {
        private readonly IReadModelReader<CellAssignment> _reader;

        public GetFilteredCellsAssignment(IReadModelReader<CellAssignment> reader)
        {
            _reader = reader;
        }

        public async Task<PagedQueryResponse<CellAssignment>> HandleAsync(GetCellsAssignmentQuery query, CancellationToken token)
        {
            PagedQueryResponse<CellAssignment> responses;
            // A null or empty Filter skips the tag condition, so every cell of the group in that
            // experiment is returned.
            if (!string.IsNullOrEmpty(query.Filter))
            {
                // Both sides are lowered before Contains, which makes this a case-insensitive
                // substring match: filter "AB" matches the tag "cell-ab1".
                responses = await _reader.GetResponseAsync(query, 
                                                                item => item.CellTag,
                                                                item => item.ExperimentId == query.ExperimentId
                                                                        && item.CellGroupId == query.CellGroupId
                                                                        && item.CellTag.ToLower().Contains(query.Filter.ToLower()),
                                                                token).ConfigureAwait(false);
            }
            else
            {
                // Uses the same selector and the same experiment and group conditions as the
                // filtered branch, only without the tag test.
                responses = await _reader.GetResponseAsync(query,
                                                                x => x.CellTag,
                                                                item => item.ExperimentId == query.ExperimentId
                                                                        && item.CellGroupId == query.CellGroupId,
                                                                token).ConfigureAwait(false);
            }

            return responses;
        }
    }
    
}
