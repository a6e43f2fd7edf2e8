/*
 * Value record pairing a script execution id with a file name, compared field by field.
 */
namespace SollaRix.Server.Domain.Measurements.Streams;

public record struct NotifyEndOfDataStreamer(Guid ScriptExecutionId,
    string FileName );
