/*
 * Answers paged queries for export executions ordered by experiment name. With a null or empty
 * filter every execution is paged; otherwise only those whose export name contains the filter
 * text, compared after lower-casing both sides, so "Temp" matches "roomTEMP".
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamExportExecutions;

public class GetFilteredExports : IHandlePagedQuery<GetFilteredQuery, ExportExecution>
{
    private readonly IReadModelReader<ExportExecution> _reader;

    public GetFilteredExports(IReadModelReader<ExportExecution> reader)
    {
        _reader = reader;
    }

    public async Task<PagedQueryResponse<ExportExecution>> HandleAsync(GetFilteredQuery query, CancellationToken token)
    {
        return string.IsNullOrEmpty(query.Filter)
            ? await _reader.GetResponseAsync(query, item => item.ExperimentName, token).ConfigureAwait(false)
            : await _reader.GetResponseAsync(query, item => item.ExperimentName, item => item.ExportName.ToLower().Contains(query.Filter.ToLower()), token).ConfigureAwait(false);
    }
}
