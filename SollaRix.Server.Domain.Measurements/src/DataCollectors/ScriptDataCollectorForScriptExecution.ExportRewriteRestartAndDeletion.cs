/*
 * Handles the export rewrite, restart, cancellation and deletion paths of a script execution's
 * data collector actor. All of these read and change the shared actor State: the execution, its
 * Outputs and the restart and deletion flags. Rewriting replays stored output lines in ordered
 * blocks through the output manager. A restart either stops a running execution first or, once it
 * is finished, resets channel, script and outputs in one transaction. Lost-controller, lost-script
 * and forced-cancel messages all end in CancelThisScriptExecutionAsync. Deletion marks the
 * execution and its outputs, may ask the controller to delete its data, then deletes stored lines
 * in chunks by re-sending the same message to itself until none remain.
 */
using System.Diagnostics;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Domain.Measurements.Exports;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Measurements.ScriptExecutions;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Actors;
using SollaRix.Server.Utils.Server.Database;
using NorraVio.Device.Messages.Scripts.Commands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Measurements.DataCollectors;

public partial class ScriptDataCollectorForScriptExecution : Actor<ScriptDataCollectorForScriptExecutionMonitoringState>, IStreamDataResultItemSubscriptionTarget
{
    /// <summary>
    /// Rebuilds every output file whose export is not complete. For each one it deletes the
    /// existing file through the output manager and writes all stored lines again from the start.
    /// Each output gets its own transaction, so one failing output does not roll back the others.
    /// If the delete fails, the output is marked ExportComplete so it is not rewritten again.
    /// </summary>
    private async Task RewriteExportedFilesAsync()
    {
        using var transaction = _transactionFactory.Create();
        transaction.Commit();
        // Materialized up front so the set of outputs to rewrite is fixed before the loop starts
        // marking any of them complete.
        var exports =
            State.Outputs.Values
                .Where(i => !i.Output.ExportComplete)
                .ToArray();

        foreach (var export in exports)
        {
            using var loopTransaction = _transactionFactory.Create();
            var output = export.Output;
            var execution = State.ScriptExecution;

            try
            {
                await _outputManager.TellAsync(new OutputManager.DeleteOutput(execution, output)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed exporting file from the beginning. Cancelling Export");
                output.ExportComplete = true;
                await _scriptExecutionOutputRepository.CreateOrUpdateAsync(output, loopTransaction).ConfigureAwait(false);
                continue;
            }

            _logger.LogInformation("Exporting output tables from beginning for {Execution} {FileName}", execution.ToReferenceString(), output.Name);
            // A null prefix is passed through unchanged to every WriteToOutputFile message for
            // this rewrite.
            await RewriteFileAsync(export, null, loopTransaction).ConfigureAwait(false);
            // Only outputs whose import is Done or Canceled get their file finished and marked
            // ExportComplete here; for any other import state the flag stays false.
            switch (output.ImportState)
            {
                case ScriptExecutionOutputImportState.Done:
                case ScriptExecutionOutputImportState.Canceled:
                    await _outputManager.TellAsync(new OutputManager.FinishOutputFile(output.ScriptExecutionId, output.Name)).ConfigureAwait(false);
                    output.ExportComplete = true;
                    await _scriptExecutionOutputRepository.UpdateAsync(output, loopTransaction).ConfigureAwait(false);
                    break;
            }

            loopTransaction.Commit();
        }
    }

    private async Task RewriteFileAsync(ScriptDataCollectorForScriptExecutionOutputState output, string? prefix, SharedTransaction transaction)
    {
        var fromLineNumber = 0L;
        const int blockSize = 20000;
        ScriptExecutionOutputLine[] lines;
        do
        {
            // Publishes progress before each block; the cast makes the fraction floating-point,
            // e.g. 20000 / 80000 expected lines gives 0.25.
            State.RunningExport = new(output.Output.Name, fromLineNumber, fromLineNumber + blockSize, ((double) fromLineNumber) / output.NextExpectedLineNumber);
            var t1 = await CreateExperimentProgressPatchAsync().ConfigureAwait(false);
            await _notificationService.NotifyAsync(t1).ConfigureAwait(false);
            lines = await _scriptExecutionOutputRepository
                .GetLinesOrderedByLineNumberAsync(output.Output.ScriptExecutionId, output.Output.Name, null, fromLineNumber, blockSize, null, null, transaction).ConfigureAwait(false);
            _logger.LogInformation("Exporting {ScriptExecution} {FileName}: {FromLine}-{ToLine}",
                State.ScriptExecution.ToReferenceString(), output.Output.Name, lines.FirstOrDefault()?.LineNumber, lines.LastOrDefault()?.LineNumber);
            foreach (var line in lines)
            {
                await _outputManager.TellAsync(new OutputManager.WriteToOutputFile(State.ScriptExecution, output.Output, line.ToDto(isRecord: true), prefix)).ConfigureAwait(false);
            }

            await _outputManager.TellAsync(new OutputManager.FlushIfNeededCommand()).ConfigureAwait(false);

            // When the block is empty this still adds one, but the loop condition then ends the
            // loop anyway.
            fromLineNumber = (lines.LastOrDefault()?.LineNumber ?? fromLineNumber) + 1;
        } while (lines.Any());

        // Clearing RunningExport and sending a fresh patch lets listeners see that no export is
        // running any more.
        State.RunningExport = null;
        var t2 = await CreateExperimentProgressPatchAsync().ConfigureAwait(false);
        await _notificationService.NotifyAsync(t2).ConfigureAwait(false);
    }

    /// <summary>
    /// Fails the execution when its controller is missing from the reported list of available
    /// controllers; the deletion guard runs before any check.
    /// </summary>
    private async Task HandleCheckLostControllerAsync(CheckLostController lostController)
    {
        MakeSureNotDeleting();
        if (lostController.AvailableControllerIds.Contains(State.ScriptExecution.Channel.ControllerId))
        {
            return;
        }

        _logger.LogWarning("Due to lost controller the script execution {ScriptExecutionId} was canceled", State.ScriptExecution.ToReferenceString());
        await CancelThisScriptExecutionAsync(ScriptExecutionState.Failed).ConfigureAwait(false);
    }

    /// <summary>
    /// A forced cancel always ends in Failed, which also asks the parent to cancel the successor
    /// executions.
    /// </summary>
    private async Task HandleAsync(IScriptDataCollector.ForceCancelScriptExecution message)
    {
        _logger.LogWarning("Forcing cancellation of script execution {ScriptExecution}. Reason: {Reason}", State.ScriptExecution.ToReferenceString(), message.Reason);
        await CancelThisScriptExecutionAsync(ScriptExecutionState.Failed).ConfigureAwait(false);
    }

    /// <summary>
    /// A running execution is first stopped through a manual stop message, with the restart request
    /// recorded as waiting for that stop. A finished one is reset by a separate internal message to
    /// this actor rather than inline.
    /// </summary>
    private async Task HandleRestartAsync(RestartScriptExecution message)
    {
        if (!State.ScriptExecution.State.IsFinished())
        {
            State.ScriptDataCollectorRestartRequest = ScriptDataCollectorRestartState.WaitingForStopToRestart;
            await TellAsync(new StopScriptExecutionManually(State.ScriptExecution.Id)).ConfigureAwait(false);
        }
        else
        {
            await TellAsync(new ResetStateForRestartInternal()).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Updating channel and script and resetting state share one transaction. If the executable or
    /// script cannot be loaded, the exception leaves the transaction uncommitted and the restart
    /// flag unchanged. Notifications are sent only after the commit.
    /// </summary>
    private async Task HandleRestartAsync(ResetStateForRestartInternal arg)
    {
        using var transaction = _transactionFactory.Create();
        await UpdateChannelAndScriptOnResetAsync(transaction).ConfigureAwait(false);
        await ResetStateForRestartAsync(transaction).ConfigureAwait(false);
        transaction.Commit();

        await SendStateAfterRestartAsync().ConfigureAwait(false);

        State.ScriptDataCollectorRestartRequest = ScriptDataCollectorRestartState.ResetForRestartCompleted;
    }

    /// <summary>
    /// Removes all stored outputs of the execution and clears the in-memory outputs, so the next
    /// attempt starts with no data. It also clears the finish and deletion timestamps, resets the
    /// state to NotStarted and replaces the statistics cache.
    /// </summary>
    private async Task ResetStateForRestartAsync(SharedTransaction transaction)
    {
        await _scriptExecutionOutputRepository.DeleteByExecutionIdAsync(State.ScriptExecution.Id, transaction).ConfigureAwait(false);
        State.Outputs.Clear();
        State.ScriptExecution.MarkedForDeletionOn = null;
        // QueuedOn is set to the reset time, so the restarted attempt counts as queued from now.
        State.ScriptExecution.QueuedOn = DateTimeOffset.Now;
        State.ScriptExecution.FinishedExecutionServerInfoOn = null;
        State.ScriptExecution.DataCollectedOn = null;
        // Raising Attempt matters: HandleCheckLostScriptAsync matches controller scripts by id and
        // attempt, and deletion requests carry the attempt too.
        State.ScriptExecution.Attempt++;
        State.ScriptExecution.State = ScriptExecutionState.NotStarted;
        State.ScriptExecution.StatisticsCache = new();

        await _scriptExecutionRepository.CreateOrUpdateAsync(State.ScriptExecution, transaction).ConfigureAwait(false);
    }

    /// <summary>
    /// Order used here: the progress patch first, then the stream actor learns of the restart, then
    /// the parent receives the new state.
    /// </summary>
    private async Task SendStateAfterRestartAsync()
    {
        var t1 = await CreateExperimentProgressPatchAsync().ConfigureAwait(false);
        await _notificationService.NotifyAsync(t1).ConfigureAwait(false);
        await _streamActor.NotifyRestartAsync(State.ScriptExecution.Id).ConfigureAwait(false);
        await SendStateToParentAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Resolves the current executable from the experiment and throws if the script, test cell or
    /// cell group no longer belongs to it. It then copies the current script fields onto the stored
    /// execution script and rebuilds the channel and temperature controller references. A restart
    /// therefore runs with the experiment's present configuration instead of the old snapshot.
    /// </summary>
    private async Task UpdateChannelAndScriptOnResetAsync(SharedTransaction transaction)
    {
        var executable =
            await _scriptExecutionExperimentCrossDomainService.GetSpecificExecutableAsync(
                        State.ScriptExecution.Experiment.ExperimentId,
                        State.ScriptExecution.Experiment.ExperimentCellGroupId,
                        State.ScriptExecution.Script.ScriptId,
                        State.ScriptExecution.TestCell.TestCellId,
                        false, transaction).ConfigureAwait(false) ??
            throw new("Cannot restart script execution because script / test cell / cell group is not part of experiment anymore");

        //update script
        var executionScript = await _scriptExecutionScriptRepository.LoadAsync(State.ScriptExecution.Id, transaction).ConfigureAwait(false) ??
                              throw new Exception($"Cannot load script execution script for id {State.ScriptExecution.Id}");
        // The with expression keeps every field not listed here from the stored execution script.
        executionScript = executionScript with
        {
            Id = executionScript.Id,
            Composer = executable.Script.Composer,
            Lua = executable.Script.Lua,
            ScriptVersion = executable.Script.ScriptVersion,
            ScriptName = executable.Script.ScriptName,
            ScriptDescription = executable.Script.ScriptDescription,
            StartTemperature = executable.Script.StartTemperature
        };
        await _scriptExecutionScriptRepository.CreateOrUpdateAsync(executionScript, transaction).ConfigureAwait(false);

        //update channel
        var oldChannel = executable.Channel ??
                         throw new("Cannot restart script execution because channel is not assigned");

        // The execution gets its own reference record, built field by field from the executable's
        // channel.
        var channel = new ScriptExecutionChannelReference(oldChannel.ControllerType, oldChannel.ControllerId, oldChannel.ControllerName,
            oldChannel.ChannelId, oldChannel.ChannelName, oldChannel.ChannelBoardId, oldChannel.ChannelBoardSerialNumber);
        var oldTemperatureController = executable.TemperatureController;
        // No temperature controller on the executable leaves the execution without one.
        var temperatureController = oldTemperatureController == null
            ? null
            : new ScriptExecutionTemperatureControllerReference(oldTemperatureController.TemperatureControllerId, oldTemperatureController.TemperatureControllerName);
        // The record is replaced in State before saving; ResetStateForRestartAsync later saves it
        // again within the same transaction.
        State.ScriptExecution = State.ScriptExecution with {Channel = channel, TemperatureController = temperatureController};
        await _scriptExecutionRepository.CreateOrUpdateAsync(State.ScriptExecution, transaction).ConfigureAwait(false);
    }

    /// <summary>
    /// Deletion runs as a series of copies of this message. Only the first one marks the execution
    /// and its outputs and stops the streams. Each message then deletes one chunk of stored lines,
    /// and the handler re-sends itself while lines were deleted. Once a chunk deletes nothing,
    /// DeletionCompleted is set, so later copies only call StopIfCompleteAsync.
    /// </summary>
    private async Task HandleDeleteScriptAsync(IScriptDataCollector.DeleteByExecutions deletionRequest)
    {
        if (State.DeletionCompleted)
        {
            await StopIfCompleteAsync().ConfigureAwait(false);
            return;
        }

        if (!State.DeletionRequested)
        {
            State.DeletionRequested = true;
            State.ScriptExecution.MarkedForDeletionOn = DateTimeOffset.Now;

            using var transaction = _transactionFactory.Create();
            await _scriptExecutionRepository.CreateOrUpdateAsync(State.ScriptExecution, transaction).ConfigureAwait(false);
            // Becomes true only if some output was still being exported; only then is the
            // controller asked to delete data.
            var deletionRequestNecessary = false;
            // Marking every output ExportComplete stops further exporting. Imports in progress
            // become Canceled, so no output is left looking like it might still import once the
            // execution is marked for deletion.
            foreach (var output in State.Outputs.Values)
            {
                if (!output.Output.ExportComplete)
                {
                    output.Output.ExportComplete = true;
                    deletionRequestNecessary = true;
                }

                if (output.Output.ImportState == ScriptExecutionOutputImportState.InProgress)
                {
                    output.Output.ImportState = ScriptExecutionOutputImportState.Canceled;
                }

                await _scriptExecutionOutputRepository.CreateOrUpdateAsync(output.Output, transaction).ConfigureAwait(false);
            }

            transaction.Commit();
            await StopAllStreamsAsync().ConfigureAwait(false);
            if (deletionRequestNecessary)
            {
                try
                {
                    // A null output and file name request deletion of the whole execution on the
                    // controller and flag every output as deletion requested. A failure here is
                    // only logged, so database deletion still goes ahead.
                    await RequestDeletionAsync(null, State.ScriptExecution.Channel.ControllerId, State.ScriptExecution.Id, State.ScriptExecution.Attempt, null,
                        "Deletion of script execution").ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Deletion of data on controller on deletion of script execution {ScriptExecutionId}", State.ScriptExecution.Id);
                }
            }
        }

        // keep this out of transaction. otherwise concurrency on outputs delete is triggered.
        if (await DeleteScriptExecutionPartiallyAsync().ConfigureAwait(false))
        {
            // Not awaited: each chunk runs as its own actor message, so other messages can be
            // handled between chunks; DeletionRequested is already true, so the marking block is
            // skipped.
            TellAsync(deletionRequest).DoNotWait(_logger, "continue deleting script execution");
        }
        else
        {
            State.DeletionCompleted = true;
            await StopIfCompleteAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Deletes one batch of output lines, passing 10000 as the batch size, and returns true while
    /// lines were removed. When a call deletes none, it removes the data views, the execution, its
    /// script and the remaining outputs in the same transaction. Example: if each call removes at
    /// most 10000 lines, 25000 lines take three deleting calls, then a fourth finds none and does
    /// the final cleanup.
    /// </summary>
    private async Task<bool> DeleteScriptExecutionPartiallyAsync()
    {
        using var transaction = _transactionFactory.Create();
        var execution = State.ScriptExecution;
        var sw = Stopwatch.StartNew();
        var deletionResult = await _scriptExecutionOutputRepository.DeleteOutputLinesPartiallyByExecutionIdAsync(execution.Id, 10000, transaction).ConfigureAwait(false);
        sw.Stop();
        _logger.LogInformation("Deleted {LineCount} lines until {UntilLineNumber} from script execution {ScriptExecutionId} in {Duration}ms",
            deletionResult.Deleted, deletionResult.FromLineNumber, State.ScriptExecution.Id, sw.ElapsedMilliseconds);
        if (deletionResult.Deleted == 0)
        {
            await _dataViewServiceFactory().DeleteByExecutionIdAsync(execution.Id, transaction).ConfigureAwait(false);
            await _scriptExecutionRepository.DeleteAsync(execution.Id, transaction).ConfigureAwait(false);
            await _scriptExecutionScriptRepository.DeleteAsync(execution.Id, transaction).ConfigureAwait(false);
            await _scriptExecutionOutputRepository.DeleteByExecutionIdAsync(execution.Id, transaction).ConfigureAwait(false);
            _logger.LogInformation("Deleted script execution {ScriptExecutionId}", State.ScriptExecution.Id);
        }

        transaction.Commit();
        
        return deletionResult.Deleted > 0;
    }

    /// <summary>
    /// Only executions on the reporting controller are checked. A script counts as present only if
    /// both its id and its Attempt match, so a copy left from an earlier attempt does not save it.
    /// A NotStarted execution is never failed here.
    /// </summary>
    private async Task HandleCheckLostScriptAsync(CheckLostScript checklostScripts)
    {
        MakeSureNotDeleting();
        if (State.ScriptExecution.Channel.ControllerId != checklostScripts.ControllerId)
        {
            return;
        }

        if (checklostScripts.AllScriptsIdsOnController.Any(soc => soc.Id == State.ScriptExecution.Id && soc.Attempt == State.ScriptExecution.Attempt))
        {
            return;
        }

        if (State.ScriptExecution.State == ScriptExecutionState.NotStarted)
        {
            return;
        }

        _logger.LogWarning("Due to lost script execution {ScriptExecutionId}, it was canceled", State.ScriptExecution.ToReferenceString());
        await CancelThisScriptExecutionAsync(ScriptExecutionState.Failed).ConfigureAwait(false);
    }

    /// <summary>
    /// Rejects end states that are not finished. For Failed it cancels successors before doing
    /// anything else. It then stops streams, sets the end state and finish time, and cancels
    /// imports still in progress, marking those outputs ExportComplete. Everything is saved in one
    /// transaction, and notifications for the execution and its experiment go out after the commit.
    /// </summary>
    private async Task CancelThisScriptExecutionAsync(ScriptExecutionState endState)
    {
        // Already finished executions are not cancelled again. This avoids repeated successor
        // cancellation and notifications when several lost checks arrive.
        if (State.ScriptExecution.State.IsFinished())
        {
            _logger.LogDebug("Script execution {ScriptExecutionId} is already in state {State}, no need to cancel", State.ScriptExecution.ToReferenceString(), State.ScriptExecution.State);
            return;
        }

        if (!endState.IsFinished())
        {
            throw new("Target end state must be finished state");
        }

        if (endState == ScriptExecutionState.Failed)
        {
            await CancelSuccessorScriptExecutionsAsync("A cancel was requested").ConfigureAwait(false);
        }

        await StopAllStreamsAsync().ConfigureAwait(false);
        var notifications = new List<NotificationObject?>();
        using var transaction = _transactionFactory.Create();
        var execution = State.ScriptExecution;
        State.ScriptExecution.State = endState;
        State.ScriptExecution.FinishedExecutionServerInfoOn = DateTimeOffset.Now;
        // Snapshot of the output records; only those with an import in progress are changed and
        // saved.
        var outputs = State.Outputs.Values.Select(i => i.Output).ToArray();
        foreach (var output in outputs.Where(i => i.ImportState == ScriptExecutionOutputImportState.InProgress))
        {
            output.ImportState = ScriptExecutionOutputImportState.Canceled;
            output.ExportComplete = true;
            await _scriptExecutionOutputRepository.UpdateAsync(output, transaction).ConfigureAwait(false);
        }

        await _scriptExecutionRepository.CreateOrUpdateAsync(execution, transaction).ConfigureAwait(false);
        transaction.Commit();
        await CreateExperimentProgressPatchAsync().ConfigureAwait(false);
        notifications.Add(new("ScriptExecution", execution.Id, nameof(CancelThisScriptExecutionAsync)));
        notifications.Add(new("Experiment", execution.Experiment.ExperimentId, nameof(CancelThisScriptExecutionAsync)));
        await _notificationService.NotifyAsync(notifications).ConfigureAwait(false);

        await StopIfCompleteAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// The parent receives this execution's id and test cell id together with the reason.
    /// </summary>
    private async Task CancelSuccessorScriptExecutionsAsync(string reason)
    {
        await _parent.TellAsync(new CancelSuccessorScriptExecutions(State.ScriptExecution.Id, State.ScriptExecution.TestCell.TestCellId, reason)).ConfigureAwait(false);
    }

    /// <summary>
    /// Passing a null output means the whole execution, logged as "(all)". After a successful
    /// request the flag is set on that output, or on every output when none is given, so later
    /// requests for them are skipped. If the controller call throws, no flag is set.
    /// </summary>
    private async Task RequestDeletionAsync(ScriptDataCollectorForScriptExecutionOutputState? output, Guid controllerId, Guid scriptExecutionId, int scriptExecutionAttempt, string? fileName,
        string reason)
    {
        // Do not request deletion on controller:
        // - if output has issue on import
        // - if an deletion request is already done
        if (output?.BrokenImport == true)
        {
            _logger.LogError("Will not request deletion of broken import for {ScriptExecutionId}/{FileName}. Original reason: {Reason}", scriptExecutionId, fileName, reason);
            return;
        }

        if (output?.DeletionOnControllerRequested == true)
        {
            _logger.LogDebug("Will not request deletion of already marked as 'deletion requested' import for {ScriptExecutionId}/{FileName}. Original reason: {Reason}", scriptExecutionId, fileName, reason);
            return;
        }

        _logger.LogDebug("Requesting deletion of {ScriptExecutionId}/{FileName} from the controller due: {Reason}", scriptExecutionId, fileName ?? "(all)", reason);
        await _scriptExecutionControllerCrossDomainService.RequestDeleteDataAsync(controllerId, scriptExecutionId, scriptExecutionAttempt, fileName).ConfigureAwait(false);

        if (output != null)
        {
            output.DeletionOnControllerRequested = true;
        }
        else
        {
            foreach (var o in _state.Outputs.Values)
            {
                o.DeletionOnControllerRequested = true;
            }
        }
    }

    /// <summary>
    /// Moves a NotStarted execution to InProgress when the controller reports it with neither a
    /// start nor an end time, and resets QueuedOn. The change is saved in the caller's transaction.
    /// Experiment, test cell and script execution notifications are only added to the caller's
    /// list, not sent here. Executions in any other state are left untouched.
    /// </summary>
    private async Task CheckScriptExecutionQueuedAsync(SingleScriptOnController message, SharedTransaction transaction, List<NotificationObject?> notifications)
    {
        if (State.ScriptExecution.State != ScriptExecutionState.NotStarted)
        {
            return;
        }

        if (!message.ScriptExecution.StartedOn.HasValue)
        {
            if (!message.ScriptExecution.EndedOn.HasValue)
            {
                State.ScriptExecution.State = ScriptExecutionState.InProgress;
                State.ScriptExecution.QueuedOn = DateTimeOffset.Now;
                await _scriptExecutionRepository.CreateOrUpdateAsync(State.ScriptExecution, transaction).ConfigureAwait(false);
                await _scriptExecutionExperimentCrossDomainService.PrepareNotifyExperimentAndTestCellAsync(State.ScriptExecution.Experiment.ExperimentId, State.ScriptExecution.Id,
                    State.ScriptExecution.TestCell.TestCellId).AddResultToAsync(notifications).ConfigureAwait(false);
                await CreateExperimentProgressPatchAsync().ConfigureAwait(false);
                notifications.Add(new("ScriptExecution", State.ScriptExecution.Id, nameof(CheckScriptExecutionQueuedAsync)));
            }
        }
    }
}
