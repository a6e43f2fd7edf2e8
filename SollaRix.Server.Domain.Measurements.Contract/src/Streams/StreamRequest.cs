using SollaRix.Server.Domain.Common.Contract.Charts;

namespace SollaRix.Server.Domain.Measurements.Contract.Streams;

/// <summary>
/// What a client streams from one output file of a script execution. A negative FromLineNumber
/// counts back from the newest line; with no start the stream begins MaxLines back from the end.
/// </summary>
public record StreamRequest
{
    public Guid ScriptExecutionId { get; init; }

    public string FileName { get; init; } = string.Empty;

    public long FromLineNumber { get; init; }

    public long MaxLines { get; init; }

    /// <summary>
    /// Null streams every field.
    /// </summary>
    public string[]? Fields { get; init; }

    public ChartSeriesValueFilterDto[]? Filters { get; init; }

    public StreamTransformation[]? Transformations { get; init; }
}
