namespace SollaRix.Server.BackgroundOperations;

/// <summary>
/// One line of a background operation's log.
/// </summary>
public record OperationLogEntry
{
    public required DateTimeOffset Timestamp { get; init; }
    public required OperationLogSeverity Severity { get; init; }
    public required string Message { get; init; }
}
