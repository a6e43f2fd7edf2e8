/*
 * Answers the API-documentation query by handing the query's base URL to the provider and wrapping
 * the returned markdown in an already completed task, so nothing runs asynchronously.
 */
#nullable enable

using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;

using SollaRix.Server.Domain.Integrations.Contract.Queries;

using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Integration;

public class IntegrationApiDocumentationService :
    ISingleQueryHandler<GetIntegrationApiDocumentationIntegrationQuery, string>
{
    private readonly IIntegrationApiDocumentationProvider _provider;

    public IntegrationApiDocumentationService(IIntegrationApiDocumentationProvider provider)
    {
        // Rejecting null here lets HandleAsync call the provider without a check.
        _provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
    }

    public System.Threading.Tasks.Task<SingleResult<string>> HandleAsync(QueryContext<GetIntegrationApiDocumentationIntegrationQuery> context)
    {
        // A null BaseUrl is passed on as an empty string.
        return System.Threading.Tasks.Task.FromResult((SingleResult<string>)_provider.BuildMarkdown(context.Query.BaseUrl ?? string.Empty));
    }
}
