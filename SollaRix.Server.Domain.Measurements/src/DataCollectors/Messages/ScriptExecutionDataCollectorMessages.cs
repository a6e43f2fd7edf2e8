/*
 * Defines the messages for the script execution data collector. Each is a positional record or a
 * small class that implements IScriptExecutionDataCollectorMessage. Most carry identifiers such as
 * controller, script execution or experiment Guids. Three use the generic interface form with a
 * Result type argument: Result<bool>, Result<Guid[]> and Result<Guid>.
 */
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages
{
    /// <summary>
    /// As a record it compares by value, so two messages with the same ids, file name and
    /// ForceStopLive flag are equal.
    /// </summary>
    public record LiveDataCollectorMessage(global::System.Guid ControllerId, global::System.Guid ScriptExecutionId, global::System.String FileName, global::System.Boolean ForceStopLive) : IScriptExecutionDataCollectorMessage;
}
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages
{
    public record RestartScriptExecution(global::System.Guid ScriptExecutionId) : IScriptExecutionDataCollectorMessage;
}
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages
{
    /// <summary>
    /// Unlike the records, this is a class with settable properties, so it compares by reference
    /// and is filled in with an object initializer.
    /// </summary>
    public class RetryPatTesterDataImportDataCollectorMessage : IScriptExecutionDataCollectorMessage<global::SollaRix.Server.Utils.Common.Results.Result<global::System.Boolean>>
    {
    
        /// <summary>
        /// Nullable, and nothing here assigns it, so it stays null unless the sender sets it.
        /// </summary>
        public global::System.Nullable<global::System.Guid> ScriptExecutionId
        {
            get;
            set;
        }
    
        /// <summary>
        /// Defaults to false when left unset.
        /// </summary>
        public global::System.Boolean IgnoreMissingLineNumbers
        {
            get;
            set;
        }
    
    }
}
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages
{
    public record SingleScriptOnController(global::System.Guid ControllerId, global::SollaRix.Server.Domain.Measurements.DataCollectors.Dtos.MeasurementScriptExecutionOverviewDto ScriptExecution) : IScriptExecutionDataCollectorMessage;
}
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages
{
    public record StartExecutablesMessage(global::SollaRix.Server.Domain.Measurements.Executables.ExecutableScript[] ExecutableScripts) : IScriptExecutionDataCollectorMessage;
}
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages
{
    /// <summary>
    /// Record equality compares these two arrays by reference, not by contents, so equal filters in
    /// separate arrays make unequal messages.
    /// </summary>
    public record StartExperimentMessage(global::System.Guid ExperimentId, global::System.Guid[] CellGroupsFilter, global::System.Guid[] TestCellFilter) : IScriptExecutionDataCollectorMessage<global::SollaRix.Server.Utils.Common.Results.Result<global::System.Guid[]>>;
}
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages
{
    public record StartQueuedScriptExecutionOnTester(global::System.Guid ScriptExecutionId) : IScriptExecutionDataCollectorMessage;
}
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages
{
    public record StartSingleExecutableMessage(global::SollaRix.Server.Domain.Measurements.Executables.ExecutableScript ExecutableScript) : IScriptExecutionDataCollectorMessage<global::SollaRix.Server.Utils.Common.Results.Result<global::System.Guid>>;
}
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages
{
    public record StopScriptExecutionManually(global::System.Guid ScriptExecutionId) : IScriptExecutionDataCollectorMessage;
}
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages
{
    /// <summary>
    /// Holds an experiment id as well as the script execution id, and a FinishedDeletion flag.
    /// </summary>
    public record WorkDoneForScriptExecution(global::System.Guid ScriptExecutionId, global::System.Guid ExperimentId, global::System.Boolean FinishedDeletion) : IScriptExecutionDataCollectorMessage;
}
