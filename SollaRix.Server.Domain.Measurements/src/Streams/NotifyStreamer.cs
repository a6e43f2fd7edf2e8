/*
 * Value record carrying one script output line DTO with its execution id, attempt number and file
 * name.
 */
using SollaRix.Server.Domain.Measurements.Contract;

namespace SollaRix.Server.Domain.Measurements.Streams;

public record struct NotifyStreamer(Guid ScriptExecutionId,
    int ScriptExecutionAttempt,
    string FileName,
    ScriptExecutionOutputLineDto Line);
