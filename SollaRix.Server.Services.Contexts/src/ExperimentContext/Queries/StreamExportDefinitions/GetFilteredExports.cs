/*
 * Serves a paged list of stream export definitions. When a filter is given, it keeps only those
 * whose export name contains the filter text, ignoring case.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.StreamExportDefinitions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.StreamExportDefinitions;

public class GetFilteredExports : IHandlePagedQuery<GetFilteredQuery, StreamExportDefinition>
{
    private readonly IReadModelReader<StreamExportDefinition> _reader;

    public GetFilteredExports(IReadModelReader<StreamExportDefinition> reader)
    {
        _reader = reader;
    }

    public async Task<PagedQueryResponse<StreamExportDefinition>> HandleAsync(GetFilteredQuery query, CancellationToken token)
    {
        // A null or empty filter uses the overload without a predicate. Otherwise only ExportName
        // is compared, with both sides lowercased, so "csv" matches "Daily-CSV". Unlike the script
        // query, no description field takes part in the match.
        return string.IsNullOrEmpty(query.Filter)
                   ? await _reader.GetResponseAsync(query, item => item.ExportName, token).ConfigureAwait(false)
                   : await _reader.GetResponseAsync(query,
                                              item => item.ExportName,
                                              item => item.ExportName.ToLower().Contains(query.Filter.ToLower()),
                                              token)
                                  .ConfigureAwait(false);
    }
}
