/*
 * Writes the exported log entries of one export execution to its destination file and reads the
 * resume position back from that file. WriteAsync formats a batch and appends it in one call, and
 * GetPositionAsync passes the file path to the file-based position reader.
 */
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Logs;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamExportExecutions;

/// <summary>
/// Appends log entries to the export destination as tab-separated lines that start with the stream
/// position, so GetPositionAsync resumes after the last written line.
/// </summary>
public class ExportExecutionLogWriter : IAsyncDisposable
{
    private readonly ILogger _logger;
    private readonly ExportExecution _exportExecution;
    private readonly CancellationToken _token;

    public ExportExecutionLogWriter(ILogger logger, ExportExecution exportExecution, CancellationToken token)
    {
        _logger = logger;
        _exportExecution = exportExecution;
        _token = token;
    }

    public Task<PositionSavePoint> GetPositionAsync(string positionId, long startMeasurementVersionNumber)
    {
        return ExportExecutionExtensions.GetPositionFromFileAsync(_logger, _exportExecution.GetDestination().LocalPath, positionId, startMeasurementVersionNumber);
    }

    public async Task WriteAsync(IList<PositionWithStreamData> entries)
    {
        // Only StreamLogEntry events become lines; others are dropped. An entry at position 42
        // gives "42", then time, severity and message, joined by tabs and ended by a newline.
        var lines = entries.Where(item => item.StreamEvent is StreamLogEntry)
            .Select(item => (item.PositionSavePoint.Position, Entry: (StreamLogEntry)item.StreamEvent))
            .Select(item => string.Join("\t", item.Position, item.Entry.Time, item.Entry.Severity, item.Entry.Message) + Environment.NewLine);

        var file = new FileInfo(_exportExecution.GetDestination().LocalPath);
        // If the directory cannot be created, the error is logged and the batch is not written.
        if (!file.CreateDirectory())
        {
            _logger.LogError("Can not create Directory for File {File}", file.FullName);
            return;
        }

        await File.AppendAllTextAsync(file.FullName, string.Concat(lines), _token).ConfigureAwait(false);
    }

    /// <summary>
    /// Nothing is held open between writes, so disposal has nothing to release.
    /// </summary>
    public ValueTask DisposeAsync() => ValueTask.CompletedTask;
}
