/*
 * Exports one measurement stream as tab-separated text to a local file. StartAsync builds a fresh
 * catch-up subscription, reads a resume position from the existing file, deletes the file when
 * that position is -1, and starts the subscription there. Each batch goes to EventProcessorAsync,
 * which builds rows in _buffer and writes them through SaveBufferToDiskAsync. A header event, or
 * the stream's first header record fetched on demand, fixes the columns; the row at position 1
 * also emits padded name and unit lines. The _isAvailable semaphore serialises buffer writes with
 * FlushAndCloseStreamsAsync, which StopAsync calls.
 */
using System.Reactive.Linq;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Measurements.MeasurementHeader;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamExportExecutions;

public class ExportExecutionTextFileProcessor : IExportExecutionProcessor, IAsyncDisposable
{
    private readonly ExportExecution _exportExecution;
    /// <summary>
    /// Invoked with the execution, true and a message when a footer event arrives.
    /// </summary>
    private readonly Func<ExportExecution, bool, string, Task> _exportFinishedCallback;
    private readonly IStreamRepository _streamRepository;
    private readonly ILogger _logger;

    private readonly Func<IStreamCatchupSubscriptionHandler> _catchupSubscriptionFactory;

    /// <summary>
    /// Replaced on every StartAsync; the previous instance is disposed first so a restart leaves
    /// only one subscription.
    /// </summary>
    private IStreamCatchupSubscriptionHandler _catchupSubscription;

    private System.IO.FileInfo _file;

    /// <summary>
    /// Holds column names and units with "Id" prepended and "ShouldBeSaved" appended;
    /// WriteHeaderToBuffer pads the names in place and WriteValueToBuffer reuses their lengths as
    /// column widths.
    /// </summary>
    private MeasurementHeader _measurementHeader;
    private StreamPositionPrimaryKey _positionPrimaryKey;

    private FileStream _stream;
    private System.IO.StreamWriter _writer;
    private System.Text.StringBuilder _buffer = new();

    /// <summary>
    /// Minimum column width used when padding header names, so short first-row values still get a
    /// four-character column.
    /// </summary>
    private readonly int _minimumHeaderValueLength = 4;
    /// <summary>
    /// Single permit: only one buffer write or flush-and-close runs at a time.
    /// </summary>
    private readonly SemaphoreSlim _isAvailable = new(1, 1);


    public ExportExecutionTextFileProcessor(IStreamRepository streamRepository,
        ILogger<ExportExecutionTextFileProcessor> logger, ExportExecution exportExecution,
        Func<IStreamCatchupSubscriptionHandler> catchupSubscriptionFactory,
        Func<ExportExecution, bool, string, Task> exportFinishedCallback)
    {
        // Only file URIs with Csv serialisation are accepted; anything else fails at construction.
        if (exportExecution.Destination.Scheme != Uri.UriSchemeFile)
            throw new ArgumentException("This Processor can only export files", nameof(exportExecution));

        if (exportExecution.ExportSerialisation != ExportSerialisationEnum.Csv)
            throw new ArgumentException("This Processor can only export CSV-files", nameof(exportExecution));

        _logger = logger;
        _streamRepository = streamRepository;
        _exportExecution = exportExecution;
        _catchupSubscriptionFactory = catchupSubscriptionFactory;
        _exportFinishedCallback = exportFinishedCallback;
    }

    public async Task StartAsync(long startMeasurementVersionNumber = -1)
    {
        _catchupSubscription?.Dispose();
        _catchupSubscription = _catchupSubscriptionFactory();

        // Only the batch callback does work; the other three callbacks are no-ops.
        await _catchupSubscription.RegisterAsync(EventProcessorAsync, _ => Task.CompletedTask, () => Task.CompletedTask, () => Task.CompletedTask).ConfigureAwait(false);
        // Key built from this processor type, the response id and the measurement id; its string
        // form is passed to GetPositionFromFileAsync to find where to resume.
        _positionPrimaryKey = new StreamPositionPrimaryKey(typeof(ExportExecutionTextFileProcessor), _exportExecution.ResponseId, _exportExecution.MeasurementId);

        var destination = _exportExecution.GetDestination();

        var filePath = destination.LocalPath;
        var position = await ExportExecutionExtensions.GetPositionFromFileAsync(_logger, filePath, _positionPrimaryKey.ToString(), startMeasurementVersionNumber).ConfigureAwait(false);
        // A position of -1 means the export starts over, so an existing file is deleted; otherwise
        // CreateFile's Append mode would add rows after the old content.
        if (System.IO.File.Exists(filePath) && position.Position == -1)
        {
            _logger.LogWarning("Deleting File because Position = -1  File:{File}", filePath);
            System.IO.File.Delete(filePath);
        }

        _logger.LogInformation("Export started for File {File} at VersionNumber {VersionNumber}", _exportExecution.Destination, position.Position);

        await _catchupSubscription.StartAsync(position, _exportExecution.MeasurementId, $"Export of Measurement {_exportExecution.MeasurementId}", TimeSpan.FromSeconds(1)).ConfigureAwait(false);
    }

    public async Task StopAsync()
    {
        _catchupSubscription?.Stop();
        // The subscription is stopped before the writer and stream are flushed and closed under
        // the semaphore.
        await FlushAndCloseStreamsAsync().ConfigureAwait(false);

        _logger.LogDebug("Export stopped for File {File}", _exportExecution.Destination);
    }

    /// <summary>
    /// Writes the whole buffer and flushes it, logging instead of writing when the buffer is empty
    /// or no writer is open; any exception is logged, not thrown.
    /// </summary>
    private async Task SaveBufferToDiskAsync()
    {
        try
        {
            await _isAvailable.WaitAsync().ConfigureAwait(false);
            var save = _buffer.ToString();
            if (save != string.Empty)
            {
                if (_stream is not null && _writer is not null)
                {
                    await _writer.WriteAsync(save).ConfigureAwait(false);
                    await _writer.FlushAsync().ConfigureAwait(false);
                }
                else
                {
                    _logger.LogError("Writer is null. File: {File}", _exportExecution.Destination.LocalPath);
                }
            }
            else
            {
                _logger.LogDebug("Execution {ResponseId} -> Buffer was empty", _exportExecution.ResponseId);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Unhandled Exception in Saving Buffer to Disk");
        }
        finally
        {
            // Cleared in every case, so rows are dropped when the write fails or no writer is
            // open, and the permit is always returned.
            _buffer.Clear();
            _isAvailable.Release();
        }
    }


    private async Task EventProcessorAsync(IList<PositionWithStreamData> events)
    {
        try
        {
            _logger.LogDebug("Saving Buffer of {Events} Events to Disk. File : {File}", events.Count(), _file?.FullName ?? _exportExecution.Destination.LocalPath);
            // Each batch starts from a new builder, so rows from an earlier batch never carry
            // over.
            _buffer = new System.Text.StringBuilder();

            foreach (var position in events)
            {
                var measurementEvent = position.StreamEvent;
                switch (measurementEvent)
                {
                    case MeasurementHeader header:
                        PrepareHeader(header);
                        break;

                    case MeasurementValueList valueList:
                        await HandleAsync(valueList, position).ConfigureAwait(false);
                        break;

                    case MeasurementFooter:
                        // Buffered rows are saved before the footer reports completion, because
                        // the completion stops the export and closes the file.
                        await SaveBufferToDiskAsync().ConfigureAwait(false);
                        await _exportFinishedCallback(_exportExecution, true, "Processing Complete").ConfigureAwait(false);
                        break;
                }
            }

            // Writes rows that followed the last footer, or the whole batch when there was none;
            // after a trailing footer the buffer is already empty and this only logs.
            await SaveBufferToDiskAsync().ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error Handling Events");
        }
    }

    /// <summary>
    /// Builds one row: the stream position first, then each value as text, then the save flag.
    /// Example: values 1.5 and 2 at position 7 with ShouldBeSaved true give "7", "1.5", "2", "1".
    /// </summary>
    private async Task HandleAsync(MeasurementValueList measurementValueList, PositionWithStreamData position)
    {
        // With hardware reduction on, rows not flagged for saving are skipped; with it off every
        // row is written and the flag column records the difference.
        if (_exportExecution.HardwareReductionEnabled && !measurementValueList.ShouldBeSaved)
        {
            _logger.LogTrace("Export -> Discarding Event due to Hardware-Reduction enabled");
            return;
        }

        // Covers batches that carry values without this processor having seen a header event, such
        // as when the subscription starts after it.
        if (_measurementHeader is null)
        {
            var header = await _streamRepository.GetFirstRecordAsync<MeasurementHeader>(measurementValueList.StreamId).ConfigureAwait(false);
            PrepareHeader(header);
        }

        // The file is opened lazily on the first row, and reopened if FlushAndCloseStreamsAsync
        // has nulled the writer.
        if (_file == null || _writer == null)
            CreateFile();

        var values = measurementValueList.Values.Select(item => item.ToString() ?? string.Empty).ToList();

        values.Insert(0, position.PositionSavePoint.Position.ToString() ?? string.Empty);

        values.Add(measurementValueList.ShouldBeSaved ? "1" : "0");

        // Header lines are written only before the row at position 1, so a resumed export appends
        // rows without repeating them, and column widths are taken from that first row's values.
        if (position.PositionSavePoint.Position == 1)
        {
            WriteHeaderToBuffer(values);
        }

        WriteValueToBuffer(values);
    }

    /// <summary>
    /// Each value except the last is padded to its column name's current length and the row is
    /// tab-joined. Example: name "Id  " and value "7" give "7   ".
    /// </summary>
    private void WriteValueToBuffer(IList<string> values)
    {
        if (_measurementHeader is null)
        {
            _logger.LogError("Measurement Header is null");
            return;
        }

        // Stops before the last entry, leaving the save flag unpadded; values and names must line
        // up index for index.
        for (var i = 0; i < values.Count - 1; i++)
        {
            var length = _measurementHeader.FieldNames[i].Length;
            values[i] = values[i].PadRight(length);
        }

        var csvValue = string.Join("\t", values);

        _buffer.AppendLine(csvValue);
    }

    /// <summary>
    /// Pads each name to the larger of its value's length and four, then pads the unit to the
    /// name's new length. Example: value "12.345" widens "T" to six characters; value "7" widens
    /// "Id" to four. PadRight never shortens, so names longer than their values keep their length.
    /// </summary>
    private void WriteHeaderToBuffer(IList<string> values)
    {
        if (_measurementHeader is null)
        {
            _logger.LogError("Measurement Header is null");
            return;
        }

        for (var i = 0; i < values.Count - 1; i++)
        {
            var length = values[i].Length;

            _measurementHeader.FieldNames[i] = _measurementHeader.FieldNames[i].PadRight(length < _minimumHeaderValueLength ? _minimumHeaderValueLength : length);
            _measurementHeader.UnitNames[i] = _measurementHeader.UnitNames[i].PadRight(_measurementHeader.FieldNames[i].Length);
        }

        _buffer.AppendLine(string.Join("\t", _measurementHeader.FieldNames));
        _buffer.AppendLine(string.Join("\t", _measurementHeader.UnitNames));
    }


    /// <summary>
    /// Stores the header and edits its lists in place, adding the "Id" column at the front and the
    /// "ShouldBeSaved" column at the end with empty units.
    /// </summary>
    private void PrepareHeader(MeasurementHeader measurementHeader)
    {
        _logger.LogInformation("PrepareHeader, Hash:{Hash} FieldListId:{FieldListId} Field Count:{Count}, Filename:{File}", measurementHeader.CellTag, measurementHeader.FieldListId,
            measurementHeader.FieldNames.Count, measurementHeader.FileName);
        _measurementHeader = measurementHeader;

        _measurementHeader.FieldNames.Insert(0, "Id");
        _measurementHeader.UnitNames.Insert(0, "");

        _measurementHeader.FieldNames.Add("ShouldBeSaved");
        _measurementHeader.UnitNames.Add("");
    }

    private void CreateFile()
    {
        _logger.LogDebug("Creating and opening File {File}", _exportExecution.Destination.LocalPath);
        _file = new System.IO.FileInfo(_exportExecution.Destination.LocalPath);
        _file.Directory?.Create();
        // Append mode keeps rows already in the file for a resumed export; FileShare.Read lets
        // other readers open it while it is written.
        _stream = _file.Open(FileMode.Append, FileAccess.Write, FileShare.Read);
        _writer = new StreamWriter(_stream);
    }

    /// <summary>
    /// After flushing and closing, the writer and stream are nulled even on failure, so a later
    /// save logs a null writer and the next row reopens the file.
    /// </summary>
    private async Task FlushAndCloseStreamsAsync()
    {
        try
        {
            await _isAvailable.WaitAsync().ConfigureAwait(false);

            if (_writer is not null)
            {
                await _writer.FlushAsync().ConfigureAwait(false);
            }

            if (_stream is not null)
            {
                await _stream.FlushAsync().ConfigureAwait(false);
            }

            _writer?.Close();
            _stream?.Close();
        }
        finally
        {
            _writer = null;
            _stream = null;
            _isAvailable.Release();
        }
    }

    /// <summary>
    /// Disposes without taking the semaphore; disposing the StreamWriter flushes its pending text
    /// to the stream.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        _catchupSubscription?.Dispose();

        if (_writer is not null)
            await _writer.DisposeAsync().ConfigureAwait(false);

        if (_stream is not null)
            await _stream.DisposeAsync().ConfigureAwait(false);

        _logger.LogDebug("Export disposed for File {File}", _exportExecution.Destination);
    }
}
