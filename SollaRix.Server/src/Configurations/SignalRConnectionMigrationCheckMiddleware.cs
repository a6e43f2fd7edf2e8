/*
 * Refuses SignalR hub connections while the database cannot run a transaction. A request under
 * /webclienthub or /clienthub first opens and commits a read transaction, and if that fails it
 * gets a 503 without reaching the rest of the pipeline. All other requests pass straight through.
 */
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.AspNetCore.Http;

namespace SollaRix.Server.Configurations;

public class SignalRConnectionMigrationCheckMiddleware
{
    private readonly RequestDelegate _next;
    private readonly ITransactionFactory _transactionFactory;

    private readonly ILogger<SignalRConnectionMigrationCheckMiddleware> _logger;
    public SignalRConnectionMigrationCheckMiddleware(RequestDelegate next, ITransactionFactory transactionFactory,
                                                     ILogger<SignalRConnectionMigrationCheckMiddleware> logger)
    {
        _next = next;
        _transactionFactory = transactionFactory;
        _logger = logger;
    }

    public async Task InvokeAsync(HttpContext context)
    {
        var webClientHubPath = "/webclienthub";

        var clientPublisherPath = "/clienthub";

        // StartsWithSegments matches whole segments and ignores case, so /clienthub/negotiate is
        // checked while /clienthubs is not, and /webclienthub needs its own test.
        if (context.Request.Path.StartsWithSegments(webClientHubPath) || context.Request.Path.StartsWithSegments(clientPublisherPath))
        {
            var databaseReady = TestForWorkingDatabaseTransactions();

            if (!databaseReady)
            {
                context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
                return;
            }
        }

        await _next(context).
        ConfigureAwait(false);
    }

    /// <summary>
    /// Any exception from creating or committing the transaction counts as not ready. It is logged
    /// and turned into false rather than rethrown.
    /// </summary>
    private bool TestForWorkingDatabaseTransactions()
    {
        try
        {
            var transaction = _transactionFactory.CreateRead();
            transaction.Commit();
            return true;
        }
        catch (Exception exception)
        {
            _logger.LogWarning(exception, $"Signal R pre connection denied due to : {exception.GetAllMessages().JoinByComma()}");
            return false;
        }
    }
}
