/*
 * Start and stop contract for an export processor that is also IAsyncDisposable.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamExportExecutions;

public interface IExportExecutionProcessor : IAsyncDisposable
{
    Task StartAsync(long startMeasurementVersionNumber = -1);
    Task StopAsync();
}
