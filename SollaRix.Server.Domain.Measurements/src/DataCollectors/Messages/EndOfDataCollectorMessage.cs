/*
 * Message giving a controller id, script execution id, attempt number and file names, sent as a
 * script execution data collector message.
 */
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages;

public record EndOfDataCollectorMessage(Guid ControllerId, Guid ScriptExecutionId, int Attempt, string[] FileNames)
        : IScriptExecutionDataCollectorMessage;
