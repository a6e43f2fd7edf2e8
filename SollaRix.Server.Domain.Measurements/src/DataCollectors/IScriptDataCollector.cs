using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Utils.Common.Metrics;

namespace SollaRix.Server.Domain.Measurements.DataCollectors;

/// <summary>
/// The data collector of all script executions (ScriptDataCollector); the other domains reach it
/// only through these members and the messages below.
/// </summary>
public interface IScriptDataCollector
{
    Task TellAsync(IScriptExecutionDataCollectorMessage message);

    Task<T> AskAsync<T>(IScriptExecutionDataCollectorMessage<T> message);

    DataCollectorPublicState[] GetLastProgressPatches();

    bool IsAnyInitializing();

    /// <summary>
    /// The rate of the data taken in; "Data" counts the lines.
    /// </summary>
    MetricsCollector DataMetrics { get; }

    public record ReexportScriptExecutionExportsMessage(Guid[] ScriptExecutionIds) : IScriptExecutionDataCollectorMessage;

    public record ReexportScriptExecutionInfoFile(Guid[] ScriptExecutionIds) : IScriptExecutionDataCollectorMessage;

    public record ConfirmErrorsAndWarningScriptExecution(Guid ScriptExecutionId) : IScriptExecutionDataCollectorMessage;

    public record ForceCancelScriptExecution(Guid ScriptExecutionId, string Reason) : IScriptExecutionDataCollectorMessage;

    public record DeleteByExecutions(Guid[] ExecutionIds, Guid[] ExperimentIds) : IScriptExecutionDataCollectorMessage;
}
