/*
 * Value record carrying only a script execution id, equal when the ids match.
 */
namespace SollaRix.Server.Domain.Measurements.Streams;

public record struct NotifyRestartOfDataStreamer(Guid ScriptExecutionId);
