/*
 * Answers paged queries for graph column template summaries by handing the query to the read model
 * reader with Name as the key selector. A non-empty Filter is only logged as a warning and is not
 * passed on, so filtered and unfiltered queries return the same page.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.GraphColumnTemplates;

public class GetGraphColumnTemplateInfo : IHandlePagedQuery<GetFilteredQuery, GraphColumnTemplateInfo>
{
    private readonly IReadModelReader<GraphColumnTemplateInfo> _reader;
    
    private readonly ILogger<GetGraphColumnTemplateInfo> _logger;

    public GetGraphColumnTemplateInfo(IReadModelReader<GraphColumnTemplateInfo> reader, ILogger<GetGraphColumnTemplateInfo> logger)
    {
        _reader = reader;
        _logger = logger;
    }
    
    public Task<PagedQueryResponse<GraphColumnTemplateInfo>> HandleAsync(GetFilteredQuery query, CancellationToken token = new CancellationToken())
    {
        if (!String.IsNullOrEmpty(query.Filter))
        {
            _logger.LogWarning("Found Filter string:{Filter}, but filtering is not yet supported!", query.Filter);
        }
        // Returns the reader's task directly rather than awaiting it.
        return _reader.GetResponseAsync(query, item => item.Name,token);
    }
}
