/*
 * Answers the documentation table-of-contents query by having the injected provider build a
 * markdown table of contents for the query's base URL, and returns it as an already completed
 * task.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Integrations.Contract.Queries;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Integration;

public class DocumentationIntegrationService : ISingleQueryHandler<GetDocumentationTocIntegrationQuery, string>
{
    private readonly IDocumentationTocProvider _tocProvider;

    public DocumentationIntegrationService(IDocumentationTocProvider tocProvider)
    {
        _tocProvider = tocProvider;
    }

    public Task<SingleResult<string>> HandleAsync(QueryContext<GetDocumentationTocIntegrationQuery> context)
    {
        // A null BaseUrl is passed on as an empty string, so the provider never receives null.
        var toc = _tocProvider.BuildMarkdownToc(context.Query.BaseUrl ?? string.Empty);

        return Task.FromResult<SingleResult<string>>(toc);
    }
}
