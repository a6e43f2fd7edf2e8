/*
 * Declares a script execution stream actor. Callers start and stop it per subscription, and it
 * relays output lines, end-of-data and restart notices for an execution id.
 */
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Streams;

namespace SollaRix.Server.Domain.Measurements.Streams;

public interface IScriptExecutionStreamActor {
    Task StartAsync(
        ScriptExecutionStreamSubscription subscription
    );

    Task StopAsync(ScriptExecutionStreamSubscription subscription);
    /// <summary>
    /// Each output line is tagged with its execution, attempt number and file name.
    /// </summary>
    Task NotifyAsync(Guid scriptExecutionId, int attempt, string fileName, ScriptExecutionOutputLineDto line);
    Task NotifyEndOfDataAsync(Guid scriptExecutionId, string fileName);
    Task NotifyRestartAsync(Guid scriptExecutionId);
}
