/*
 * A contract only: methods that queue, update and act on script executions on their controllers,
 * ask for stored data to be deleted, read connection states and open a controlled data stream.
 * Calls name the controller by id or pass the execution, script and test cell they concern.
 */
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Server.StreamControl;
using NorraVio.Device.Messages.Scripts.Commands;

namespace SollaRix.Server.Domain.Measurements.Cross;

/// <summary>
/// What the measurements domain asks of the controllers (testers) that run script executions.
/// </summary>
public interface IScriptExecutionControllerCrossDomainService
{
    Task QueueOnControllerAsync(ScriptExecution scriptExecution, ScriptExecutionScript script, ScriptExecutionTestCell testCell, Dictionary<string, string> vars);

    Task ExecuteScriptActionOnControllerAsync(BaseScriptExecutionAction action);

    Task LiveUpdateOnControllerAsync(ScriptExecution scriptExecution, ScriptExecutionScript script, ScriptExecutionTestCell testCell);

    Task RequestDeleteDataAsync(Guid controllerId, Guid scriptExecutionId, int scriptExecutionAttempt, string fileName);

    /// <summary>
    /// Like RequestDeleteDataAsync, but it also passes a line number that bounds the deletion.
    /// </summary>
    Task RequestDeleteDataUntilAsync(Guid controllerId, Guid scriptExecutionId, int scriptExecutionAttempt, string fileName, long untilLineNumber);

    Task ConfirmErrorOnChannelAsync(Guid controllerId, Guid channelId);

    Task<ControllerConnectionInfo[]> GetConnectionOverviewAsync();

    Task<Guid[]> GetAllControllerIdsFromDatabaseAsync();

    Task<IControlledStream> StartDataStreamAsync(StartStreamData request, IStreamDataResultItemSubscriptionTarget target);

    /// <summary>
    /// One entry of GetConnectionOverviewAsync, which pairs a controller id and name with a state.
    /// </summary>
    public record ControllerConnectionInfo(Guid ControllerId, string Name, ControllerConnectionState State);

    /// <summary>
    /// Besides connection states, the values also tell apart controllers missing from or stopped in
    /// the database; Other is the catch-all.
    /// </summary>
    public enum ControllerConnectionState
    {
        Connected,
        WaitingForUpdate,
        Disconnected,
        NotInDatabase,
        StoppedInDatabase,
        NotRunning,
        Other,
    }
}
