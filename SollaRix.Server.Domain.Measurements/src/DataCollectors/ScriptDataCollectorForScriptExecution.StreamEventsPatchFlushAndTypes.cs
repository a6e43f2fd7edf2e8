using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;
using SollaRix.Server.Domain.Measurements.Cross;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Domain.Measurements.DataCollectors.Monitoring;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Actors;
using SollaRix.Server.Utils.Server.Database;
using NorraVio.Device.Messages.Scripts.Commands;
using FluentValidation;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Measurements.DataCollectors;

public partial class
    ScriptDataCollectorForScriptExecution : Actor<ScriptDataCollectorForScriptExecutionMonitoringState>,
    IStreamDataResultItemSubscriptionTarget
{
    public async Task OnStreamDataMessageAsync(
        StartStreamData request,
        StreamDataResultItem item
    )
    {
        if (item.Event == StreamDataResultEvent.EndOfFile)
        {
            // The end of the file is reported as an end of collection for this single file and
            // attempt, and it does not trigger a progress patch.
            await TellAsync(
                new EndOfDataCollectorMessage(
                    request.ControllerId,
                    item.ScriptExecutionId.Id,
                    item.ScriptExecutionId.Attempt,
                    new[] { item.FileName }
                )
            ).ConfigureAwait(false);
        }
        else if (item.Event == StreamDataResultEvent.ContinueConnection)
        {
            if (State.Outputs.TryGetValue(
                    item.FileName,
                    out ScriptDataCollectorForScriptExecutionOutputState? stateForFile
                ))
            {
                // A resumed stream clears the broken-import mark for this file only. An
                // unknown file name is ignored silently.
                stateForFile.BrokenImport = false;
            }

            await SetPatchShouldBeSendAsync().ConfigureAwait(false);
        }
        else if (item.Event == StreamDataResultEvent.StoppedOrLostConnection)
        {
            await TellAsync(
                new LiveDataCollectorMessage(
                    request.ControllerId,
                    item.ScriptExecutionId.Id,
                    item.FileName,
                    ForceStopLive: false
                )
            ).ConfigureAwait(false);
            await SetPatchShouldBeSendAsync().ConfigureAwait(false);
        }
        else if (item.Event == StreamDataResultEvent.Live)
        {
            await TellAsync(
                new LiveDataCollectorMessage(
                    request.ControllerId,
                    item.ScriptExecutionId.Id,
                    item.FileName,
                    ForceStopLive: false
                )
            ).ConfigureAwait(false);
            await SetPatchShouldBeSendAsync().ConfigureAwait(false);
        }
        else if (item.Event == StreamDataResultEvent.PausedScript)
        {
            // Only a paused script forces the live stream to stop; lost connections, live data and
            // unrecoverable connections pass ForceStopLive as false.
            await TellAsync(
                new LiveDataCollectorMessage(
                    request.ControllerId,
                    item.ScriptExecutionId.Id,
                    item.FileName,
                    ForceStopLive: true
                )
            ).ConfigureAwait(false);
        }

        // Every stream item is forwarded to this actor's own mailbox after any event-specific
        // message, so per-event messages are queued ahead of the item itself.
        await TellAsync(item).ConfigureAwait(false);
    }

    /// <summary>
    /// Stream errors are only logged here. Recovery or giving up is left to the
    /// connection-not-recoverable callback.
    /// </summary>
    public Task OnStreamDataErrorAsync(StartStreamData request, Exception e)
    {
        _logger.LogError(e, "Stream error");

        return Task.CompletedTask;
    }

    /// <summary>
    /// The channel is reported as no longer live before the file's stream is stopped. If no output
    /// state exists for the file, only the message is sent.
    /// </summary>
    public async Task OnConnectionNotRecoverableAsync(StartStreamData request)
    {
        await TellAsync(
            new LiveDataCollectorMessage(
                request.ControllerId,
                request.ScriptExecutionId.Id,
                request.FileName,
                ForceStopLive: false
            )
        ).ConfigureAwait(false);
        if (_state.Outputs.TryGetValue(
                request.FileName,
                out ScriptDataCollectorForScriptExecutionOutputState? output
            ))
        {
            await output.StopStreamAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Both flags are persisted and committed before the notification, so listeners that reload the
    /// execution see the confirmed state.
    /// </summary>
    private async Task HandleAsync(
        IScriptDataCollector.ConfirmErrorsAndWarningScriptExecution arg
    )
    {
        using SharedTransaction transaction = _transactionFactory.Create();

        _state.ScriptExecution.StatisticsCache.HasNotConfirmedErrors = false;
        _state.ScriptExecution.StatisticsCache.HasNotConfirmedWarnings = false;
        await _scriptExecutionRepository.CreateOrUpdateAsync(
                _state.ScriptExecution,
                transaction
            )
            .ConfigureAwait(false);

        transaction.Commit();
        await _notificationService.NotifyOnUpdateAsync(
                "ScriptExecution",
                arg.ScriptExecutionId,
                "confirmed errors and warnings"
            )
            .ConfigureAwait(false);
        // Errors on the controller channel are confirmed only while the execution is active,
        // because an inactive execution may no longer own its channel.
        if (_state.ScriptExecution.State.IsActive())
        {
            await _scriptExecutionControllerCrossDomainService.ConfirmErrorOnChannelAsync(
                    _state.ScriptExecution.Channel.ControllerId,
                    _state.ScriptExecution.Channel.ChannelId
                )
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Reports whether a progress patch is still waiting for the throttle window to pass.
    /// </summary>
    public bool NeedsFlush()
    {
        return _progressPatchShouldBeSend;
    }

    /// <summary>
    /// Sets <code>_progressPatchShouldBeSend</code> to false and sends patch
    /// if last patch was sent more than one second ago.
    /// </summary>
    private async Task HandleAsync(FlushTimer c)
    {
        await SendPatchIfTimeAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Sets <code>_progressPatchShouldBeSend</code> to true and sends patch
    /// if last patch was sent more than one second ago.
    /// </summary>
    private async Task SetPatchShouldBeSendAsync()
    {
        // The flag is raised before the throttle check, so a change that lands inside the
        // one-second window is still reported on the next flush timer tick.
        _progressPatchShouldBeSend = true;

        await SendPatchIfTimeAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// If the pending patch flag is set, it creates a patch of experiment progress and
    /// sends it via the notification service and sets the internal _lastPatchSentTime variable.
    /// </summary>
    private async Task DrainPendingPatchAsync()
    {
        if (!_progressPatchShouldBeSend)
        {
            return;
        }

        // The flag is cleared and the time stamped before the awaits, so events arriving while the
        // patch is built set the flag again and are picked up by a later flush, not lost.
        _progressPatchShouldBeSend = false;
        _lastPatchSentTime = DateTime.UtcNow;
        NotificationObject?[] notifications =
            await CreateExperimentProgressPatchAsync().ConfigureAwait(false);
        await _notificationService.NotifyAsync(notifications).ConfigureAwait(false);
    }

    private async Task SendPatchIfTimeAsync()
    {
        // Throttle: a patch goes out only when more than one second has passed since the last one,
        // so a burst of stream events produces at most about one notification per second. Events
        // inside the window only leave the pending flag set for a later flush.
        if ((DateTime.UtcNow - _lastPatchSentTime).TotalSeconds <= 1)
        {
            return;
        }

        // The timestamp is set before draining, so the one-second window restarts even when no
        // patch was pending.
        _lastPatchSentTime = DateTime.UtcNow;
        await DrainPendingPatchAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Currently does nothing.
    /// No patch is being created nor is being sent.
    /// </summary>
    private Task HandleAsync(FlushLongTimer c)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// The patch is cleared and the base is disposed first. Stopping the streams is then started
    /// without awaiting, so disposal does not block and failures are only logged.
    /// </summary>
    public override void OnDispose()
    {
        LastProgressPatch = default;
        base.OnDispose();
        StopAllStreamsAsync().DoNotWait(_logger, "stop all streams on disposal");
    }

    private async Task UpdateStatisticsCacheFromDatabaseAsync(
        ScriptExecution execution,
        SharedTransaction transaction
    )
    {
        (double max, long sizeInBytes, long linesCount) = await GetMaxTAsync(
            execution,
            transaction
        ).ConfigureAwait(false);

        execution.StatisticsCache.Time = max;
        // Converts bytes to mebibytes; for example, 3145728 bytes gives 3.0.
        execution.StatisticsCache.EstimatedFileSizeInMb = sizeInBytes / 1024d / 1024d;
        execution.StatisticsCache.LineCount = linesCount;
    }

    /// <summary>
    /// Guard for handlers that must not run while the execution is being deleted; it throws a plain
    /// Exception.
    /// </summary>
    private void MakeSureNotDeleting()
    {
        if (State.DeletionRequested)
        {
            throw new Exception(
                $"The script execution {this.State.ScriptExecution.Id} is in the process ob being deleted"
            );
        }
    }

    /// <summary>
    /// The monitoring snapshot combines the current state with the actor metrics.
    /// </summary>
    protected override Task<ScriptDataCollectorForScriptExecutionMonitoringState> GenerateStateAsync()
    {
        return Task.FromResult(this.State.ToMonitoring(this.Metrics));
    }

    private record ResetStateForRestartInternal;

    public record RestoreState(Guid ScriptExecutionId);

    public record ForceReExport;

    public record ReExportInfoFile;

    /// <summary>
    /// Per-line result of collection. ShouldCancelAndIgnoreThisLine is the only mutable
    /// member, so it can be set after the result is built.
    /// </summary>
    private struct DataCollectorResult
    {
        public required string FileName { get; init; }

        public required ScriptDataCollectorForScriptExecutionOutputState OutputState { get; init; }

        public required ScriptExecutionOutputLine Line { get; init; }

        public required bool ShouldExport { get; init; }

        public bool ShouldCancelAndIgnoreThisLine { get; set; }
    }

    #region Helper Methods (accesing database)

    /// <summary>
    /// Accumulates the outcome of one database pass: flags telling the leader what to save and
    /// notify, plus the notifications and lines gathered along the way.
    /// </summary>
    private record struct HandleDataInDatabaseResult
    {
        private bool _saveScriptExecutionAndRequestTemperature;
        private bool _saveScriptExecutionAndNotifyExperimentBecauseOfErrorChange;
        private readonly List<NotificationObject?> _notifications;
        private readonly IList<DataCollectorResult> _lines;

        #region Leader Flags

        /// <summary>
        ///     Flag variable returned to leader to save update and save script execution entity
        ///     because the value is too small.
        /// </summary>
        public bool SaveScriptExecutionAndRequestTemperature
        {
            readonly get => _saveScriptExecutionAndRequestTemperature;
            set => _saveScriptExecutionAndRequestTemperature = value;
        }

        /// <summary>
        ///     Flag to tell leader that there is change in current errors
        ///     (removal of outputs or changes in errors) and therefor
        ///     script execution with refreshed stats for that number need to be updated
        ///     and notification to patch the experiment exec table needs to be sent
        /// </summary>
        public bool SaveScriptExecutionAndNotifyExperimentBecauseOfErrorChange
        {
            readonly get => _saveScriptExecutionAndNotifyExperimentBecauseOfErrorChange;
            set => _saveScriptExecutionAndNotifyExperimentBecauseOfErrorChange = value;
        }

        #endregion

        /// <summary>
        /// An explicit constructor is needed so the lists are never null; a default instance of
        /// this struct would leave them null.
        /// </summary>
        public HandleDataInDatabaseResult()
        {
            _saveScriptExecutionAndRequestTemperature = false;
            _saveScriptExecutionAndNotifyExperimentBecauseOfErrorChange = false;
            _notifications = [];
            _lines = new List<DataCollectorResult>();
        }

        public readonly List<NotificationObject?> Notifications => _notifications;
        public readonly IList<DataCollectorResult> Lines => _lines;
    }

    #endregion

    #region Scheduling Messages

    public record CheckLostController(Guid[] AvailableControllerIds);

    public record CheckLostScript(Guid ControllerId, ScriptExecutionId[] AllScriptsIdsOnController);

    #endregion
}
