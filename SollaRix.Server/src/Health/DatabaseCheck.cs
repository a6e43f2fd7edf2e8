/*
 * Checks database health by opening a read transaction and committing it. The outcome becomes
 * healthy, unhealthy while a migration is running, or unhealthy with the exception for any other
 * failure. Every outcome records a "migrated" flag in its data. The static writer reads the report
 * entry named "DatabaseCheck" and returns its status and that flag as JSON.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Tasks;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Health;

public class DatabaseCheck : IHealthCheck
{
    private readonly ITransactionFactory _transactionFactory;
    private readonly ILogger<DatabaseCheck> _logger;

    public DatabaseCheck(ITransactionFactory transactionFactory, ILogger<DatabaseCheck> logger)
    {
        _transactionFactory = transactionFactory;
        _logger = logger;
    }

    public Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context, CancellationToken cancellationToken = default)
    {
        try
        {
            // Creating and committing an empty read transaction is the whole probe: any exception
            // thrown here decides which catch block builds the result.
            using var tr = _transactionFactory.CreateRead();
            tr.Commit();

            var healthy = true;

            var data = new Dictionary<string, object> { { "migrated", true } };

            return Task.FromResult(healthy ? HealthCheckResult.Healthy("Server database check", data) : HealthCheckResult.Unhealthy("Server database check", null, data));
        }
        catch (MigrationRunningException mre)
        {
            var migratingData = new Dictionary<string, object> {
                { "migrated", false },
                { "migrating", true },
                { "migration", mre.MigrationContext.CurrentMigrationName ?? "-" }
            };

            return HealthCheckResult.Unhealthy("Server database check", mre, migratingData).AsTaskAsync();
        }
        catch (Exception ex)
        {
            // Failures other than a running migration are logged and reported unhealthy with the
            // exception attached.
            _logger.LogError(ex, "Database check failed");
            // The data dictionary carries "migrated" so readers find an entry for this outcome.
            var failedData = new Dictionary<string, object> { { "migrated", false } };
            return Task.FromResult(HealthCheckResult.Unhealthy("Server database check", ex, failedData));
        }
    }

    public static async Task WriteDatabaseCheckResponseAsync(HttpContext context, HealthReport healthReport)
    {
        // The health check must be registered under the name "DatabaseCheck", or this indexer
        // throws; the "migrated" lookup below always succeeds because every branch of
        // CheckHealthAsync sets it.
        var status = healthReport.Entries["DatabaseCheck"].Status.ToString();
        var migrated = healthReport.Entries["DatabaseCheck"].Data["migrated"];

        await context.Response.WriteAsJsonAsync(new
        {
            status,
            migrated
        }).ConfigureAwait(false);
    }
}
