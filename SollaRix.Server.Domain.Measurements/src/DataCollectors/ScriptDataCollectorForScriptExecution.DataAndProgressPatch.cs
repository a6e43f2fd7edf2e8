/*
 * Takes batches of streamed result lines for one script execution, keeps only those of the current
 * attempt, and stores them through HandleDataInDatabaseAsync. It then routes the stored lines to
 * export, live streaming or stream stop, and asks the controller to delete data after every
 * thousandth exported line. The per-message handlers update the execution's StatisticsCache and
 * set flags on a shared HandleDataInDatabaseResult, which they either take by ref or return.
 * CreateExperimentProgressPatchAsync builds a progress patch from that cache, the metrics and the
 * output stream states, keeps it in a volatile field, pushes it to the parent and returns
 * notifications for it. The public methods report queue and storage pressure.
 */
using System.Collections.Concurrent;
using System.Reactive.Subjects;
using System.Threading;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;
using SollaRix.Server.Domain.Measurements.Contract.ScriptLogs;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Domain.Measurements.Exports;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Measurements.Requests;
using SollaRix.Server.Domain.Measurements.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Streams;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Actors;
using SollaRix.Server.Utils.Server.Extensions;
using SollaRix.Server.Utils.Server.StreamControl;
using NorraVio.Device.Messages.Scripts;
using NorraVio.Device.Messages.Scripts.Commands;

namespace SollaRix.Server.Domain.Measurements.DataCollectors;

public partial class ScriptDataCollectorForScriptExecution : Actor<ScriptDataCollectorForScriptExecutionMonitoringState>, IStreamDataResultItemSubscriptionTarget
{
    private async Task HandleDataAsync(StreamDataResultItem[] newMessages)
    {
        // Items from any other attempt and items without data are discarded before anything
        // reaches storage or the checks below.
        var messages = newMessages
            .Where(i => i.ScriptExecutionId.Attempt == State.ScriptExecution.Attempt)
            .Where(i => i.Data.HasValue)
            .Select(i => i.Data.Value)
            .Select(i => new DataCollectorMessage(
                i.ScriptExecutionId.Id,
                i.ScriptExecutionId.Attempt,
                i.FileName,
                i.LineNumber,
                i.Values,
                i.Record)).ToArray();

        // Runs before the database write, so its check comes before any line of this batch is
        // stored or forwarded.
        MakeSureNotDeleting();

        var result = await HandleDataInDatabaseAsync(messages).ConfigureAwait(false);

        // All exports of the batch are written before any line is streamed or stopped below.
        foreach (var line in result.Lines.Where(i => i.ShouldExport))
            await _outputManager.TellAsync(
                new OutputManager.WriteToOutputFile(State.ScriptExecution,
                    line.OutputState.Output,
                    line.Line.ToDto(true)
                )).ConfigureAwait(false);

        // Each stored line takes exactly one path: a line flagged for cancel stops its output's
        // stream and is not forwarded, and any other line goes to the stream actor with its export
        // flag.
        foreach (var line in result.Lines)
            if (line.ShouldCancelAndIgnoreThisLine)
            {
                await line.OutputState.StopStreamAsync().ConfigureAwait(false);
            }
            else
            {
                await _streamActor.NotifyAsync(State.ScriptExecution.Id, State.ScriptExecution.Attempt,
                    line.OutputState.Output.Name, line.Line.ToDto(line.ShouldExport)).ConfigureAwait(false);
            }

        foreach (var line in result.Lines.Where(i =>
                     i.ShouldExport && i.Line is { LineNumber: > 0 } && i.Line.LineNumber % 1000 == 0))
            await
                _scriptExecutionControllerCrossDomainService.RequestDeleteDataUntilAsync(
                    _state.ScriptExecution.Channel.ControllerId,
                    _state.ScriptExecution.Id,
                    _state.ScriptExecution.Attempt,
                    line.FileName,
                    line.Line.LineNumber).ConfigureAwait(false);


        // Both notifications carry the error-change flag's name as their reason, even when only
        // the temperature flag was set.
        if (result.SaveScriptExecutionAndNotifyExperimentBecauseOfErrorChange ||
            result.SaveScriptExecutionAndRequestTemperature)
        {
            result.Notifications.Add(new NotificationObject("Experiment", State.ScriptExecution.Experiment.ExperimentId,
                nameof(result.SaveScriptExecutionAndNotifyExperimentBecauseOfErrorChange)));

            // The patch's own notifications are discarded here; the two generic ones around it are
            // sent instead.
            await CreateExperimentProgressPatchAsync().ConfigureAwait(false);

            result.Notifications.Add(new NotificationObject("ScriptExecution", State.ScriptExecution.Id,
                nameof(result.SaveScriptExecutionAndNotifyExperimentBecauseOfErrorChange)));
        }

        await _notificationService.NotifyAsync(result.Notifications).ConfigureAwait(false);
        // Runs last, after the batch's notifications have been sent.
        await SetPatchShouldBeSendAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Only log.txt lines with a severity value count. A flag is raised only on its first change
    /// from false to true, so a second Error line neither sets the cache again nor requests another
    /// save. Because the result is passed by ref, the flag set here is visible to the caller.
    /// </summary>
    private ValueTask HandleLogErrorsAsync(DataCollectorMessage message, ref HandleDataInDatabaseResult results)
    {
        if (message.FileName != "log.txt")
            return ValueTask.CompletedTask;

        if (!message.Values.ContainsKey("severity"))
            return ValueTask.CompletedTask;

        var severity = message.Values["severity"].ToLogSeverity();

        if (severity == LogSeverity.Error && !State.ScriptExecution.StatisticsCache.HasNotConfirmedErrors)
        {
            State.ScriptExecution.StatisticsCache.HasNotConfirmedErrors = true;
            results.SaveScriptExecutionAndNotifyExperimentBecauseOfErrorChange = true;
        }

        if (severity == LogSeverity.Warning && !State.ScriptExecution.StatisticsCache.HasNotConfirmedWarnings)
        {
            State.ScriptExecution.StatisticsCache.HasNotConfirmedWarnings = true;
            results.SaveScriptExecutionAndNotifyExperimentBecauseOfErrorChange = true;
        }

        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// Does nothing when the execution has no temperature controller. The request-file check and
    /// the current-file check are separate ifs rather than an if/else pair.
    /// </summary>
    private ValueTask HandleTemperatureControllerAsync(DataCollectorMessage message,
        ref HandleDataInDatabaseResult results)
    {
        if (State.ScriptExecution.TemperatureController == null)
            return ValueTask.CompletedTask;

        if (message.FileName == TemperatureControllerRequestFileName)
        {
            var setPointTemperature =
                message.Values.GetValueOrDefault("Setpoint", "").ToDoubleOrNull();

            var requestedMaximumSlopeInCPerMin = message.Values
                .GetValueOrDefault("dT/dt", "")
                .ToDoubleOrNull();

            // A missing or unparsable Setpoint clears the pending request, but a save is still
            // requested so that the cleared state is persisted.
            if (setPointTemperature == null)
            {
                State.ScriptExecution.StatisticsCache.TemperatureRequest = null;
                results.SaveScriptExecutionAndRequestTemperature = true;
                return ValueTask.CompletedTask;
            }


            // The slope from "dT/dt" stays null when absent. RequestedAt uses the local clock.
            State.ScriptExecution.StatisticsCache.TemperatureRequest =
                new ScriptExecutionStatisticsTemperatureRequest
                {
                    TemperatureControllerId = State.ScriptExecution.TemperatureController.TemperatureControllerId,
                    SetPointTemperature = setPointTemperature.Value,
                    MaximumSlope = requestedMaximumSlopeInCPerMin,
                    RequestedAt = DateTimeOffset.Now
                };


            results.SaveScriptExecutionAndRequestTemperature = true;
        }

        if (message.FileName == TemperatureControllerCurrentFileName ||
            message.FileName == TemperatureControllerCurrentWaitFileName)
        {
            var setPointTemperature =
                message.Values.GetValueOrDefault("Setpoint", "").ToDoubleOrNull();

            var done = message.Values
                .GetValueOrDefault("Is Done Waiting", "").ToIntWithDefault() > 0;

            var willWaitUntil = message.Values
                .GetValueOrDefault("Wait Until", "").ToDateTimeOffsetOrNull();

            var last = State.ScriptExecution.StatisticsCache.TemperatureRequest;

            // Progress is applied only to a request that is still waiting and whose setpoint
            // matches the reported one under IsSameTemperatureAs. Reports for an older setpoint,
            // and reports arriving after waiting has finished, are ignored.
            if (last is { IsDoneWaiting: false } && setPointTemperature != null &&
                last.SetPointTemperature.IsSameTemperatureAs(setPointTemperature.Value))
            {
                State.ScriptExecution.StatisticsCache.TemperatureRequest.IsDoneWaiting = done;
                // An absent or unparsable "Wait Until" keeps the previous WillWaitUntil instead of
                // clearing it.
                if (willWaitUntil.HasValue)
                    State.ScriptExecution.StatisticsCache.TemperatureRequest.WillWaitUntil = willWaitUntil;

                results.SaveScriptExecutionAndRequestTemperature = true;
            }
        }

        return ValueTask.CompletedTask;
    }

    private ValueTask HandleOutputVariablesAsync(DataCollectorMessage message)
    {
        if (message.FileName != "Output-Variables.txt")
            return ValueTask.CompletedTask;

        var key = message.Values.GetValueOrDefault("Key");
        var value = message.Values.GetValueOrDefault("Value");

        // A line needs both a key and a value; a later line with the same key overwrites the
        // earlier value.
        if (key != null && value != null) State.ScriptExecution.StatisticsCache.OutputVariables[key] = value;

        return ValueTask.CompletedTask;
    }

    private async ValueTask<HandleDataInDatabaseResult> HandleProgressAsync(DataCollectorMessage message,
        HandleDataInDatabaseResult results)
    {
        // Time from "t" only ever moves forward; an unparsable value becomes -1 and wins only if
        // the stored time is lower.
        if (message.Values.ContainsKey("t"))
        {
            var timeFromOutput = message.Values.GetValueOrDefault("t", "-1").ToDoubleWithDefault(-1);
            if (timeFromOutput > State.ScriptExecution.StatisticsCache.Time)
                State.ScriptExecution.StatisticsCache.Time = timeFromOutput;
        }

        if (message.FileName == ProgressFileName)
        {
            // Unlike the "t" column, the progress file overwrites Time unconditionally, so it can
            // move Time backwards.
            SetStatisticsFromOutputTxt(message, State.ScriptExecution);
            // When the error-change flag is set, HandleDataAsync adds its own experiment and
            // script execution notifications, so this patch is rebuilt without contributing any.
            if (!results.SaveScriptExecutionAndNotifyExperimentBecauseOfErrorChange)
            {
                var notifications = await CreateExperimentProgressPatchAsync().ConfigureAwait(false);
                results.Notifications.AddRange(notifications);
            }
            else
            {
                await CreateExperimentProgressPatchAsync().ConfigureAwait(false);
            }
        }
        else if (message.Record)
        {
            // Progress-file lines are excluded, so LineCount and the size estimate reflect only
            // recorded data lines.
            State.Metrics[LineCountMetricName].AddFast(1);
            State.Metrics[FileSizeEstimationMetricName].AddFast(EstimateSizeOfLineInBytes(message.Values));
        }

        return results;
    }


    private static long EstimateSizeOfLineInBytes(Dictionary<string, string> line)
    {
        // Sums the value lengths (null counts as 0), adds 2 per value, then scales by 5/4 in
        // integer math. For example, "12.5" and "abc" give 4+3+2*2 = 11, and 11*5/4 = 13.
        return (long)(line.Values.Sum(i => i?.Length ?? 0) + line.Values.Count * 2) * 5 / 4;
    }

    private static void SetStatisticsFromOutputTxt(DataCollectorMessage message,
        ScriptExecution execution)
    {
        // Missing keys fall back to "-1", so absent fields are stored as -1; all four cache fields
        // are overwritten every time.
        var percent = message.Values.GetValueOrDefault("percent", "-1").ToDoubleWithDefault(-1);
        var step = message.Values.GetValueOrDefault("step", "-1").ToIntWithDefault();
        var cycle = message.Values.GetValueOrDefault("cycle", "-1").ToIntWithDefault();
        var time = message.Values.GetValueOrDefault("time", "-1").ToDoubleWithDefault(-1);

        execution.StatisticsCache.Progress = percent;
        execution.StatisticsCache.Step = step;
        execution.StatisticsCache.Cycle = cycle;
        execution.StatisticsCache.Time = time;
    }

    private ScriptExecutionProgressPatchDto LastProgressPatch
    {
        // Reads and writes go through Volatile, so a reader on another thread sees the most
        // recently stored patch reference.
        get => Volatile.Read(ref _lastProgressPatch);
        set => Volatile.Write(ref _lastProgressPatch, value);
    }

    private DataCollectorPublicState PublicState
    {
        // A new object is built on each read, combining the last stored patch with the execution's
        // identity. The tester serial is null when the controller has no name.
        get => new()
        {
            Patch = LastProgressPatch,
            Info = new ScriptExecutionInfo(
                State.ScriptExecution.Experiment.ExperimentId,
                State.ScriptExecution.Experiment.ExperimentName,
                State.ScriptExecution.TestCell.TestCellId,
                State.ScriptExecution.TestCell.CellTag,
                State.ScriptExecution.Position,
                State.ScriptExecution.Id,
                State.ScriptExecution.Channel.ControllerName?.ToProperTesterSerialNumber()
            )
        };
    }

    private async Task SendStateToParentAsync()
    {
        await _parent.TellAsync(new TakeMyDataColletorState(PublicState)).ConfigureAwait(false);
    }

    private async Task<NotificationObject?[]> CreateExperimentProgressPatchAsync()
    {
        var states = new List<ScriptExecutionRuntimeStateDto>();

        var execution = State.ScriptExecution;
        var description = State.StateDescription;

        // Several runtime states can be present at once; they are added in a fixed order:
        // deleting, broken import, storage, queue, connection, exporting.
        if (State.DeletionRequested)
            states.Add(ScriptExecutionRuntimeStateDto.Deleting);

        if (State.Outputs.Values.Any(i => i.BrokenImport))
            states.Add(ScriptExecutionRuntimeStateDto.BrokenImport);


        // Outputs without a stream add no runtime state here.
        var streams = State.Outputs.Values.Where(i => i.Stream != null).Select(i => i.Stream.State).ToArray();

        // The reasons a controller stream pauses: storage almost full, queue almost full, lost connection.
        if (streams.Contains(ControlledStreamState.SkipToStoreFullProtection))
            states.Add(ScriptExecutionRuntimeStateDto.FullStorage);

        if (streams.Contains(ControlledStreamState.SkipToNewBufferReception))
            states.Add(ScriptExecutionRuntimeStateDto.FullQueue);

        if (streams.Contains(ControlledStreamState.ConnectionLost))
            states.Add(ScriptExecutionRuntimeStateDto.NoConnection);


        var runningExport = State.RunningExport;
        if (runningExport != null)
        {
            // Percent is a fraction, so 0.437 shows as "44%", followed by the line number the
            // export started from.
            description =
                description.AppendWithComma(
                    $"Exporting: {runningExport.FileName} {runningExport.Percent * 100:0}% ({runningExport.FromLineNumber})");

            states.Add(ScriptExecutionRuntimeStateDto.Exporting);
        }


        var patch = new ScriptExecutionProgressPatchDto
        {
            ScriptExecutionId = execution.Id,
            ExperimentId = execution.Experiment.ExperimentId,
            CellGroupId = execution.Experiment.ExperimentCellGroupId,
            ScriptId = execution.Script.ScriptId,
            TestCellId = execution.TestCell.TestCellId,
            CellTag = execution.TestCell.CellTag,
            Progress = execution.State.IsFinished() ? 100 : execution.StatisticsCache.Progress,
            Time = execution.StatisticsCache.Time,
            LineCount = State.Metrics[LineCountMetricName].Sum,
            AvgLinePerSeconds = State.Metrics[LineCountMetricName].GetSlidingWindowsAvgOverTime(),
            EstimatedFileSizeInMb = State.Metrics[FileSizeEstimationMetricName].Sum.ByteToMegabyte(),
            Step = execution.StatisticsCache.Step,
            Cycle = execution.StatisticsCache.Cycle,
            StateDescription = description,
            TemperatureRequest = execution.StatisticsCache.TemperatureRequest?.ToDto(),
            OutputVariables = execution.StatisticsCache.OutputVariables,
            DataStreamRequested = State.Outputs.Values.Any(i => i.Stream != null),
            DataStreamStopped = State.Outputs.Values.Where(i => i.Stream != null)
                .Any(i => i.Stream.State is ControlledStreamState.Stopped or ControlledStreamState.Stored),
            State = execution.State,
            RuntimeState = states.ToArray()
        };

        // Stored before SendStateToParentAsync, because PublicState reads LastProgressPatch and so
        // the parent receives this patch.
        LastProgressPatch = patch;

        await SendStateToParentAsync().ConfigureAwait(false);

        // Both notifications carry the same patch, one addressed to the experiment and one to the
        // script execution.
        return
        [
            new NotificationObject("Experiment", execution.Experiment.ExperimentId,
                nameof(CreateExperimentProgressPatchAsync), null, LastProgressPatch),
            new NotificationObject("ScriptExecution", execution.Id, nameof(CreateExperimentProgressPatchAsync), null,
                LastProgressPatch)
        ];
    }

    public bool IsAlmostFullForStreamData()
    {
        // Queue pressure is reported directly from the collector's own queue checks.
        return IsQueueAlmostFull();
    }

    public bool IsAlmostEmptyForStreamData()
    {
        return IsQueueAlmostEmpty();
    }

    public bool IsStorageAlmostFullForStreamData()
    {
        var util = _statisticsCrossDomainService.GetStorageUtilization();
        // Unknown utilization counts as not full. The threshold is inclusive: 0.95 returns true,
        // 0.949 returns false.
        if (util == null) return false;
        return util >= 0.95;
    }
}
