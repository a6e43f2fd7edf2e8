/*
 * Receives batches of stream events from a catch-up subscription that StartAsync creates and
 * resumes from the position the log writer reports. Log entries collect in a list that lives
 * across batches and is flushed at the end of each batch or when the experiment-finished event
 * arrives. Script entries go straight to the script writer. Any failure while handling a batch is
 * reported through the finished callback with success false, while StartAsync failures are only
 * logged.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExportComposers;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Logs;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamExportExecutions;

/// <summary>
/// Exports log entries through a log writer and script entries through a script writer; completion
/// is reported on the experiment-finished event.
/// </summary>
public class ExportExecutionTextLogProcessor : IExportExecutionProcessor, IAsyncDisposable
{
    private readonly ILogger<ExportExecutionTextLogProcessor> _logger;
    private readonly ExportExecution _exportExecution;
    private readonly Func<IStreamCatchupSubscriptionHandler> _catchupSubscriptionFactory;
    private readonly Func<ExportExecution, bool, string, Task> _exportFinishedCallback;
    private IStreamCatchupSubscriptionHandler _catchupSubscription;
    private StreamPositionPrimaryKey _positionPrimaryKey;
    /// <summary>
    /// The list is cleared only after a successful write, so if the log writer throws, its entries
    /// stay here and are written again with the next flush.
    /// </summary>
    private readonly List<PositionWithStreamData> _buffer = new();
    /// <summary>
    /// The token is handed to the log writer at construction and cancelled only in DisposeAsync.
    /// </summary>
    private readonly CancellationTokenSource _tokenSource = new();
    private readonly ExportExecutionLogWriter _logWriter;
    private readonly ExportExecutionScriptWriter _scriptWriter;

    public ExportExecutionTextLogProcessor(ILogger<ExportExecutionTextLogProcessor> logger, ExportExecution exportExecution, Func<IStreamCatchupSubscriptionHandler> catchupSubscriptionFactory,
        Func<IHandleSingleQuery<ExportElcQuery, ExportComposerResponse>> exportElcComposerQuery, Func<ExportExecution, bool, string, Task> exportFinishedCallback)
    {
        // Only the destination template's scheme is checked here, and no serialisation check is
        // made, unlike the file processor.
        if (exportExecution.DestinationTemplate.Scheme != Uri.UriSchemeFile)
            throw new ArgumentException("This Processor can only export files", nameof(exportExecution));

        _logger = logger;
        _exportExecution = exportExecution;
        _catchupSubscriptionFactory = catchupSubscriptionFactory;
        _exportFinishedCallback = exportFinishedCallback;


        // Only the log writer gets the cancellation token; the script writer instead gets the
        // query factory it uses for composing.
        _logWriter = new ExportExecutionLogWriter(_logger, _exportExecution, _tokenSource.Token);
        _scriptWriter = new ExportExecutionScriptWriter(_logger, _exportExecution, exportElcComposerQuery);
    }

    /// <summary>
    /// Log entries are collected over the whole batch and written in one call; script entries are
    /// written immediately as they arrive.
    /// </summary>
    private async Task EventProcessorAsync(IList<PositionWithStreamData> events)
    {
        try
        {
            foreach (var position in events)
            {
                // Disposal cancels the token, which stops processing of the rest of the batch.
                if (_tokenSource.IsCancellationRequested)
                    break;

                await ProcessStreamEventAsync(position).ConfigureAwait(false);
            }

            // This flush also runs when the loop stopped early on cancellation, writing whatever
            // entries were collected before the break.
            await WriteBufferAsync(_buffer).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error processing EventStreams");
            // The exception is handled here and not rethrown, so the subscription does not see it;
            // the caller learns of the failure only through the callback with success false.
            await _exportFinishedCallback(_exportExecution, false, $"Export failed: {e.Message}").ConfigureAwait(false);
        }
    }

    private async Task ProcessStreamEventAsync(PositionWithStreamData positionWithMeasurement)
    {
        var measurementEvent = positionWithMeasurement.StreamEvent;
        switch (measurementEvent)
        {
            // Buffered log entries are written before completion is reported, so rows that came
            // before the finish event are on disk first. Events after it in the same batch are
            // still processed.
            case StreamExperimentFinished:
            {
                await WriteBufferAsync(_buffer).ConfigureAwait(false);
                await _exportFinishedCallback(_exportExecution, true, "Export completed.").ConfigureAwait(false);
                break;
            }

            // Event types other than these three fall through the switch and are ignored.
            case StreamLogEntry:
            {
                _buffer.Add(positionWithMeasurement);
                break;
            }

            case StreamScriptLogEntry scriptLogEntry:
            {
                await _scriptWriter.WriteScriptAsync(scriptLogEntry).ConfigureAwait(false);
                break;
            }
        }
    }

    private async Task WriteBufferAsync(IList<PositionWithStreamData> buffer)
    {
        // Skipping an empty list means batches with no log entries never call the log writer.
        if (buffer.Any())
        {
            await _logWriter.WriteAsync(buffer).ConfigureAwait(false);
            buffer.Clear();
        }
    }

    /// <summary>
    /// Calling this again disposes the previous subscription and builds a new one, so only one
    /// subscription feeds the buffer.
    /// </summary>
    public async Task StartAsync(long startMeasurementVersionNumber = -1)
    {
        try
        {
            _logger.LogDebug("Starting Processing for Stream {ChannelId}", _exportExecution.ChannelId);
            _logger.LogDebug("Export started for File {File} at VersionNumber {VersionNumber}", _exportExecution.Destination, startMeasurementVersionNumber);
            _catchupSubscription?.Dispose();
            _catchupSubscription = _catchupSubscriptionFactory();

            // Only the batch handler does work; the three other callbacks are no-ops.
            await _catchupSubscription.RegisterAsync(EventProcessorAsync, _ => Task.CompletedTask, () => Task.CompletedTask, () => Task.CompletedTask).ConfigureAwait(false);
            // The key is built with the file processor's type, so both processors derive the same
            // key for the same response and measurement.
            _positionPrimaryKey = new StreamPositionPrimaryKey(typeof(ExportExecutionTextFileProcessor), _exportExecution.ResponseId, _exportExecution.MeasurementId);

            // A start value of -1 is passed through unchanged; the log writer decides the actual
            // resume position from the key.
            var position = await _logWriter.GetPositionAsync(_positionPrimaryKey.ToString(), startMeasurementVersionNumber).ConfigureAwait(false);
            await _catchupSubscription.StartAsync(position, _exportExecution.MeasurementId, $"Export of Log {_exportExecution.MeasurementId}", TimeSpan.FromSeconds(1)).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            // Start failures are logged but not reported through the finished callback, so the
            // export is not marked as failed.
            _logger.LogError(e, "Error starting Subscription");
        }
    }


    /// <summary>
    /// Stopping leaves the token, the writers and any buffered log entries untouched, so the
    /// processor can be started again; nothing is flushed here.
    /// </summary>
    public Task StopAsync()
    {
        _catchupSubscription?.Stop();

        _logger.LogDebug("Export stopped for File {File}", _exportExecution.Destination);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The token is cancelled before the log writer is disposed so an ongoing batch stops before
    /// its writer goes away.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        _catchupSubscription?.Dispose();

        if (!_tokenSource.IsCancellationRequested)
        {
            _tokenSource.Cancel();
        }

        _tokenSource.Dispose();

        await _logWriter.DisposeAsync().ConfigureAwait(false);

        _logger.LogDebug("Export disposed for File {File}", _exportExecution.Destination);
    }
}
