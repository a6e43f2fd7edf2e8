/*
 * Follows one execution's event stream through a catch-up subscription and stores each log entry.
 * Entries with Error severity also go to the last-error writer, and every stored entry is then
 * pushed out as a notification. The constructor registers the batch handler and the save-point
 * handler with the subscription. StartAsync resumes from the saved position for the stream
 * identified by the execution's ResponseId, or from -1 when none is saved. Each save point is
 * stored under a key built from this type and that id. A finished-experiment event hands the
 * execution to the completion callback and ends processing of that batch. Stop and Dispose simply
 * forward to the subscription.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Logs;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamLogExecutions;

public class StreamLogExecutionProcessor : IDisposable
{
    private readonly IStreamCatchupSubscriptionHandler _catchupSubscription;
    private readonly StreamLogExecution _execution;
    private readonly ILogger<StreamLogExecutionProcessor> _logger;
    private readonly INotification _notification;
    private readonly IStreamPositionRepository _position;
    private readonly StreamPositionPrimaryKey _positionPrimaryKey;
    private readonly Func<StreamLogExecution, Task> _processFinishedCallback;
    private readonly StreamLogExecutionLastErrorWriter _errorWriter;
    private readonly StreamLogExecutionWriter _writer;

    public StreamLogExecutionProcessor(
        ILogger<StreamLogExecutionProcessor> logger,
        INotification notification,
        StreamLogExecution execution,
        IStreamCatchupSubscriptionHandler catchupSubscription,
        IStreamPositionRepository position,
        Func<StreamLogExecution, Task> processFinishedCallback,
        StreamLogExecutionLastErrorWriter errorWriter,
        StreamLogExecutionWriter writer)
    {
        _logger = logger;
        _execution = execution;
        _catchupSubscription = catchupSubscription;
        _position = position;
        _processFinishedCallback = processFinishedCallback;
        _notification = notification;
        _writer = writer;
        _errorWriter = errorWriter;

        // The third and fourth callbacks are no-ops.
        _catchupSubscription
            .RegisterAsync(
                EventProcessorAsync,
                PositionUpdaterAsync,
                () => Task.CompletedTask,
                () => Task.CompletedTask);

        // Both id parts are the execution's ResponseId, so each execution keeps a single saved
        // position, kept apart from other types that use the same id.
        _positionPrimaryKey = new StreamPositionPrimaryKey(typeof(StreamLogExecutionProcessor), _execution.ResponseId, _execution.ResponseId);
    }

    private Task PositionUpdaterAsync(PositionSavePoint position)
    {
        return _position.SetLastPositionAsync(_positionPrimaryKey, position);
    }

    /// <summary>
    /// Events are handled one at a time, in the order given. Event types other than the two below
    /// are skipped.
    /// </summary>
    private async Task EventProcessorAsync(IEnumerable<PositionWithStreamData> events)
    {
        foreach (var streamWithData in events)
            switch (streamWithData.StreamEvent)
            {
                case StreamLogEntry measurementStreamLogEntry:
                    await ProcessLogEntryAsync(measurementStreamLogEntry)
                        .ConfigureAwait(false);

                    continue;
                // The return drops any events that follow in the same batch once the finish
                // callback has run.
                case StreamExperimentFinished _:
                    await _processFinishedCallback.Invoke(_execution)
                        .ConfigureAwait(false);

                    return;
            }
    }

    /// <summary>
    /// The entry is written first, and the returned stored record, not the raw stream event, feeds
    /// both the error check and the notification. If the write or the error command throws, no
    /// notification is sent.
    /// </summary>
    private async Task ProcessLogEntryAsync(StreamLogEntry measurementStreamLogEntry)
    {
        var log = await _writer.WriteAsync(measurementStreamLogEntry)
            .ConfigureAwait(false);

        if (log.Severity == ControllerLogDataSeverity.Error)
            await _errorWriter.WriteAsync(log)
                .ConfigureAwait(false);

        await _notification
            .NotifyAsync(
                new MeasurementLogDataEntryMessage
                {
                    MeasurementId = log.MeasurementId,
                    Severity = log.Severity,
                    Message = log.Message,
                    Created = log.Created,
                    TimeFromHardware = log.TimeFromHardware,
                    ResponseId = log.ResponseId
                })
            .ConfigureAwait(false);
    }

    /// <summary>
    /// The position is passed as the starting point of the catch-up subscription, and the label
    /// includes the execution's ResponseId.
    /// </summary>
    public Task StartAsync()
    {
        return
            _catchupSubscription
                .StartAsync(
                    _position.GetLastPosition(_positionPrimaryKey, -1),
                    _execution.ResponseId,
                    $"StreamLog Execution for Channel {_execution.ResponseId}");
    }

    public void Stop()
    {
        _catchupSubscription.Stop();
    }

    /// <summary>
    /// The null-conditional call does nothing when no subscription was supplied.
    /// </summary>
    public void Dispose()
    {
        _catchupSubscription?.Dispose();
    }
}
