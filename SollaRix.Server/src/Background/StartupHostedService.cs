/*
 * Brings up the server's runtime parts in the background once the host starts, so host start-up
 * does not wait on them. Migrations run first. Then the script data collector is initialized and
 * the controller manager, statistics scheduler and temperature controller manager are started,
 * each awaited in turn. On host stop only the controller manager is disposed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Measurements.DataCollectors;
using SollaRix.Server.Domain.Systems.Statistics;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Common.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Background;

public class StartupHostedService(
    MigrationExecutor migrations,
    ILogger<StartupHostedService> logger, 
    IScriptDataCollector collector,
    IControllerManager controllerManager,
    ITemperatureControllerManager temperatureControllerManager,
    IStatisticsScheduler statisticsScheduler) : IHostedService
{
    public Task StartAsync(CancellationToken cancellationToken)
    {
        // The start-up task is handed to DoNotWait with the logger and a label rather than
        // awaited, so StartAsync returns an already completed task.
        StartApplicationWithMigrationAsync(cancellationToken)
            .DoNotWait(logger, "starting application with migration");

        return Task.CompletedTask;
    }

    private async Task StartApplicationWithMigrationAsync(CancellationToken cancellationToken)
    {
        // Yields before the real work so it leaves the caller's synchronous path. If the token is
        // already cancelled, this throws and nothing starts.
        await Task.Delay(1, cancellationToken).ConfigureAwait(false);
        
        await MigrateAsync(cancellationToken).ConfigureAwait(false);
        await StartScriptCollectorAsync().ConfigureAwait(false);
        await StartControllerAsync().ConfigureAwait(false);
        await StartStatisticsLoopAsync(cancellationToken).ConfigureAwait(false);
        await temperatureControllerManager.StartAsync().ConfigureAwait(false);
    }

    private async Task StartScriptCollectorAsync()
    {
        await collector.TellAsync(new ScriptDataCollector.InitializeScriptExecutionDataCollector()).ConfigureAwait(false);
    }

    private async Task StartControllerAsync()
    {
        await controllerManager.StartAsync().ConfigureAwait(false);
    }

    private async Task StartStatisticsLoopAsync(CancellationToken cancellationToken)
    {
        await statisticsScheduler.StartAsync(cancellationToken).ConfigureAwait(false);
    }

    private async Task MigrateAsync(CancellationToken cancellationToken)
    {
        try
        {
            await migrations.MigrateAsync().ConfigureAwait(false);
        }
        catch (Exception e)
        {
            logger.LogCritical(e, "Migration failed with error");
            // The one-second pause gives logging time before Environment.Exit(1) ends the process
            // with code 1, so the later start-up steps never run after a failed migration.
            await Task.Delay(1000, cancellationToken).ConfigureAwait(false);
            Environment.Exit(1);
            throw;
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        await controllerManager.DisposeAsync().ConfigureAwait(false);
    }
}
