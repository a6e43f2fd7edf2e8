/*
 * Follows one script execution on its controller: it opens and closes a data stream for each
 * output file, moves the execution through its run states and records when the output data has
 * ended. Queueing takes the execution from Created to QueuedToControllerInProgress, and the Check
 * methods then move it on to started, paused, resumed or a finished state, based on the timestamps
 * in controller messages. Every transition writes State.ScriptExecution in the given transaction,
 * adds notifications to the caller's list and builds an experiment progress patch. End-of-data
 * messages mark outputs Done, stop their streams and request deletion of their files, and the
 * collector is stopped once everything is complete.
 */
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Cross;
using SollaRix.Server.Domain.Measurements.DataCollectors.Dtos;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Domain.Measurements.Exports;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Measurements.Streams;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Actors;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.StreamControl;
using NorraVio.Device.Messages.Scripts.Commands;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;namespace SollaRix.Server.Domain.Measurements.DataCollectors;public partial class ScriptDataCollectorForScriptExecution : Actor<ScriptDataCollectorForScriptExecutionMonitoringState>, IStreamDataResultItemSubscriptionTarget
{
    /// <summary>
    /// Opens a stream only for outputs that are still importing, are not broken, have no deletion
    /// pending and have no stream yet. Because of the Stream == null filter, a second call does not
    /// open a second stream for the same output. The filter is turned into an array before the
    /// loop, so the awaits and the assignments to Stream run over a fixed list.
    /// </summary>
    private async Task StartAllStreamsAsync()
    {
        foreach (var output in State.Outputs.Values
                     .Where(i => !i.BrokenImport)
                     .Where(i => !i.DeletionOnControllerRequested)
                     .Where(i => i.Output.ImportState == ScriptExecutionOutputImportState.InProgress)
                     .Where(i => i.Stream == null)
                     .ToArray())
        {
            // The output's NextExpectedLineNumber is passed as the starting line of the stream.
            var stream = await CreateDataStreamAsync(
                State.ScriptExecution.Channel.ControllerId,
                State.ScriptExecution.Id, State.ScriptExecution.Attempt,
                output.Output.Name,
                output.NextExpectedLineNumber).ConfigureAwait(false);
            // Once Stream is set, later StartAllStreamsAsync calls skip this output and
            // StopAllStreamsAsync includes it.
            output.Stream = stream;
        }
    }

    private async Task StopAllStreamsAsync()
    {
        // The outputs are snapshotted with ToArray before any stream is stopped, so the loop does
        // not read the live collection while StopStreamAsync runs.
        foreach (var output in State.Outputs.Values
                     .Where(i => i.Stream != null)
                     .ToArray()
                )
        {
            await output.StopStreamAsync().ConfigureAwait(false);
        }
    }
    
    /// <summary>
    /// Puts the execution id and attempt together into one ScriptExecutionId and passes this
    /// collector as the subscription target of the new stream. The class implements
    /// IStreamDataResultItemSubscriptionTarget.
    /// </summary>
    private async Task<IControlledStream> CreateDataStreamAsync(Guid controllerId, 
        Guid scriptExecutionId, int scriptExecutionAttempt,
        string fileName, long fromLineNumber)
    {
        _logger.LogDebug(
            "Request start data stream from controller {ControllerId}. ScriptExecution {ScriptExecutionId} with {FileName} from line {LieNumber}", 
            controllerId, scriptExecutionId, fileName, fromLineNumber);
        
        return await _scriptExecutionControllerCrossDomainService.StartDataStreamAsync(
            new StartStreamData(
                controllerId, 
                new ScriptExecutionId(scriptExecutionId, scriptExecutionAttempt), 
                fileName, 
                fromLineNumber),
            this)
            .ConfigureAwait(false);
    }


    private async Task CheckScriptExecutionStartedAsync(SingleScriptOnController message, SharedTransaction transaction, List<NotificationObject?> notifications)
    {
        // The state guard lets a repeated controller message that still carries StartedOn do
        // nothing. For example, once the state is StartedExecutionOnController, a second message
        // with the same StartedOn returns here.
        if (State.ScriptExecution.State != ScriptExecutionState.QueuedToControllerInProgress)
        {
            return;
        }

        if (message.ScriptExecution.StartedOn.HasValue)
        {
            State.ScriptExecution.State = ScriptExecutionState.StartedExecutionOnController;
            // Records the server time at which the start was seen, not the StartedOn value sent by
            // the controller.
            State.ScriptExecution.StartedExecutionServerInfoOn = DateTimeOffset.Now;

            // The write joins the caller's transaction and is not committed here. The
            // notifications are only added to the caller's list.
            await _scriptExecutionRepository.CreateOrUpdateAsync(State.ScriptExecution, transaction).ConfigureAwait(false);

            await
                _scriptExecutionExperimentCrossDomainService.PrepareNotifyExperimentAndTestCellAsync(
                        State.ScriptExecution.Experiment.ExperimentId, State.ScriptExecution.Id, State.ScriptExecution.TestCell.TestCellId)
                    .AddResultToAsync(notifications)
                    .ConfigureAwait(false);

            await CreateExperimentProgressPatchAsync().ConfigureAwait(false);
            
            notifications.Add(new NotificationObject("ScriptExecution", State.ScriptExecution.Id, "CheckScriptExecutionQueuedAsync"));
        }
    }

    private async Task CheckScriptExecutionPausedAsync(SingleScriptOnController message, SharedTransaction transaction, List<NotificationObject?> notifications)
    {
        // A pause is taken only from StartedExecutionOnController, so a PausedOn value that
        // arrives while the execution is still queued is ignored.
        if (State.ScriptExecution.State != ScriptExecutionState.StartedExecutionOnController)
        {
            return;
        }

        if (message.ScriptExecution.PausedOn.HasValue)
        {
            State.ScriptExecution.State = ScriptExecutionState.PausedExecution;
            
            await _scriptExecutionRepository.CreateOrUpdateAsync(State.ScriptExecution, transaction).ConfigureAwait(false);

            await
                _scriptExecutionExperimentCrossDomainService.PrepareNotifyExperimentAndTestCellAsync(
                        State.ScriptExecution.Experiment.ExperimentId, State.ScriptExecution.Id, State.ScriptExecution.TestCell.TestCellId)
                    .AddResultToAsync(notifications)
                    .ConfigureAwait(false);
            
            await CreateExperimentProgressPatchAsync().ConfigureAwait(false);

            notifications.Add(new NotificationObject("ScriptExecution", State.ScriptExecution.Id, "CheckScriptExecutionQueuedAsync"));
        }
    }

    private async Task CheckScriptExecutionUnPausedAsync(SingleScriptOnController message, SharedTransaction transaction, List<NotificationObject?> notifications)
    {
        // Resuming is the reverse of pausing. When the state is PausedExecution and the message no
        // longer carries PausedOn, the state goes back to StartedExecutionOnController. Together
        // with the pause check, the PausedOn value decides which of the two states the execution
        // is in.
        if (State.ScriptExecution.State != ScriptExecutionState.PausedExecution)
        {
            return;
        }

        if (!message.ScriptExecution.PausedOn.HasValue)
        {
            State.ScriptExecution.State = ScriptExecutionState.StartedExecutionOnController;
            
            await _scriptExecutionRepository.CreateOrUpdateAsync(State.ScriptExecution, transaction).ConfigureAwait(false);

            await
                _scriptExecutionExperimentCrossDomainService.PrepareNotifyExperimentAndTestCellAsync(
                        State.ScriptExecution.Experiment.ExperimentId, State.ScriptExecution.Id, State.ScriptExecution.TestCell.TestCellId)
                    .AddResultToAsync(notifications)
                    .ConfigureAwait(false);
            
            await CreateExperimentProgressPatchAsync().ConfigureAwait(false);

            notifications.Add(new NotificationObject("ScriptExecution", State.ScriptExecution.Id, "CheckScriptExecutionQueuedAsync"));
        }
    }

    private async Task CheckScriptExecutionEndedAsync(SingleScriptOnController message, SharedTransaction transaction, List<NotificationObject?> notifications)
    {
        // Once the state is finished, later messages cannot change it, so the first end message
        // decides the final state.
        if (State.ScriptExecution.State.IsFinished())
        {
            return;
        }

        if (message.ScriptExecution.EndedOn.HasValue)
        {
            // Maps the controller's end type to a final state. For example, Aborted becomes
            // CancelledByScript and Stopped becomes Stopped. Finished, and any value not listed,
            // becomes Finished.
            var newState = message.ScriptExecution.ScriptExecutionEndType switch
            {
                MeasurementScriptExecutionEndTypeDto.Aborted => ScriptExecutionState.CancelledByScript,
                MeasurementScriptExecutionEndTypeDto.Finished => ScriptExecutionState.Finished,
                MeasurementScriptExecutionEndTypeDto.Stopped => ScriptExecutionState.Stopped,
                _ => ScriptExecutionState.Finished
            };

            // Only an aborted end cancels the executions that follow this one. That happens before
            // the final state is written.
            if (newState == ScriptExecutionState.CancelledByScript)
            {
                await CancelSuccessorScriptExecutionsAsync("Previous script finished aborted").ConfigureAwait(true);
            }
            
            await SetNewFinishedStateInternalAsync(newState, transaction, notifications).ConfigureAwait(false);
            
            // Runs after the final state has been written, so a restart that is waiting for the
            // stop begins once the execution is finished.
            await RestartIfRequestedAfterStoppingAsync().ConfigureAwait(false);
        }
    }

    private async Task RestartIfRequestedAfterStoppingAsync()
    {
        // Does nothing unless a restart was requested and is waiting for a stop. In that case it
        // sends ResetStateForRestartInternal to this actor through TellAsync.
        if (State.ScriptDataCollectorRestartRequest == ScriptDataCollectorRestartState.WaitingForStopToRestart)
        {
            // This command hast to be executed async therefore we don' wait for the result.
            await TellAsync(new ResetStateForRestartInternal()).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Used by the end check to write the final state. It also stamps FinishedExecutionServerInfoOn
    /// with the server time, then persists, notifies and builds the progress patch in the same way
    /// as the other transitions.
    /// </summary>
    private async Task SetNewFinishedStateInternalAsync(ScriptExecutionState newState, SharedTransaction transaction, List<NotificationObject?> notifications)
    {
       State.ScriptExecution.State = newState;
       State.ScriptExecution.FinishedExecutionServerInfoOn = DateTimeOffset.Now;
       
       await _scriptExecutionRepository.CreateOrUpdateAsync(State.ScriptExecution, transaction).ConfigureAwait(false);
       
       await
           _scriptExecutionExperimentCrossDomainService.PrepareNotifyExperimentAndTestCellAsync(
                   State.ScriptExecution.Experiment.ExperimentId, State.ScriptExecution.Id, State.ScriptExecution.TestCell.TestCellId)
               .AddResultToAsync(notifications)
               .ConfigureAwait(false);
       
       await CreateExperimentProgressPatchAsync().ConfigureAwait(false);
       
       notifications.Add(new NotificationObject("ScriptExecution", State.ScriptExecution.Id, "CheckScriptExecutionQueuedAsync"));
    }
    
    private async Task TaskHandleQueueScriptAsync(StartQueuedScriptExecutionOnTester startQueuedExecutionOnTester)
    {
        MakeSureNotDeleting();
        
        // Queueing is allowed only from Created. Any other state is logged and ignored, so
        // repeated queue requests have no effect.
        if (State.ScriptExecution.State != ScriptExecutionState.Created)
        {
            _logger.LogDebug("Ignoring queue script execution for {ScriptExecutionId} because it is not in created state. Current state: {State}",
                State.ScriptExecution.Id, State.ScriptExecution.State);
            return;
        }

        // The transaction is created here and committed only when every step below has succeeded.
        var transaction = _transactionFactory.Create();
        try
        {
            // The state is set before the first write, so the persisted row already shows
            // QueuedToControllerInProgress.
            State.ScriptExecution.State = ScriptExecutionState.QueuedToControllerInProgress;
            await _scriptExecutionRepository.CreateOrUpdateAsync(State.ScriptExecution, transaction).ConfigureAwait(false);
            var script = await _scriptExecutionScriptRepository.LoadAsync(startQueuedExecutionOnTester.ScriptExecutionId, transaction).ConfigureAwait(false);
            var testCell = await _scriptExecutionTestCellRepository.LoadAsync(State.ScriptExecution.Id, transaction).ConfigureAwait(false);

            // Both null checks come after both loads, and both report the script execution id, not
            // the id of the test cell.
            script.ThrowNotFoundForIdIfNull(startQueuedExecutionOnTester.ScriptExecutionId);
            testCell.ThrowNotFoundForIdIfNull(startQueuedExecutionOnTester.ScriptExecutionId);
            
            // Asks the output manager to create the script file and the info file before the
            // execution is queued on the controller.
            await _outputManager.TellAsync(new OutputManager.CreateScriptFile(State.ScriptExecution, script, true, null)).ConfigureAwait(false);
            await _outputManager.TellAsync(new OutputManager.CreateInfoFile(State.ScriptExecution, testCell, true, null)).ConfigureAwait(false);
            
            // Collects variables from the earlier finished executions and sends them to the
            // controller together with the script and test cell.
            var variables = await CollectAllInitialVariablesForScriptAsync(transaction).ConfigureAwait(false);
            
            await _scriptExecutionControllerCrossDomainService.QueueOnControllerAsync(State.ScriptExecution, script, testCell, variables).ConfigureAwait(false);
            
            await _notificationService.NotifyAsync([
                new NotificationObject("ScriptExecution", State.ScriptExecution.Id, "Queued on controller")
            ]).ConfigureAwait(false);
            
            await  _notificationService.NotifyAsync([
                new NotificationObject("Experiment", State.ScriptExecution.Experiment.ExperimentId, "Queued on controller")
            ]).ConfigureAwait(false);
            
            transaction.Commit();
        }
        catch (Exception)
        {
            // Puts the in-memory state back to Created when any step fails, so a later queue
            // request gets past the Created guard again. The exception is still passed on.
            State.ScriptExecution.State = ScriptExecutionState.Created;
            throw;
        }
        finally
        {
            transaction?.Dispose();
        }
    }

    
    private async Task HandleStopManuallyAsync(StopScriptExecutionManually arg)
    {
        // An execution that is still Created was never queued on a controller, so it is cancelled
        // locally as Stopped and any pending restart is started at once.
        if (State.ScriptExecution.State == ScriptExecutionState.Created)
        {
            await CancelThisScriptExecutionAsync( ScriptExecutionState.Stopped).ConfigureAwait(false);
            await RestartIfRequestedAfterStoppingAsync().ConfigureAwait(false);
            return;
        }
        
        try
        {
            // For an execution that has already been queued, a stop action is sent to the
            // controller with the controller id, execution id and attempt.
            await _scriptExecutionControllerCrossDomainService.ExecuteScriptActionOnControllerAsync(
                new StopScriptExecutionAction
                {
                    ControllerId = State.ScriptExecution.Channel.ControllerId,
                    ScriptExecutionId = State.ScriptExecution.Id,
                    Attempt = State.ScriptExecution.Attempt,
                }
            ).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Could not stop script execution {ScriptExecutionId} on controller {ControllerId}", State.ScriptExecution.Id,
                State.ScriptExecution.Channel.ControllerId);
            // When the stop cannot be delivered, the error is logged, the execution is cancelled
            // locally as Stopped and the exception is rethrown to the caller.
            await CancelThisScriptExecutionAsync( ScriptExecutionState.Stopped).ConfigureAwait(false);
            throw;
        }
    }
    
    private async Task<Dictionary<string, string>> CollectAllInitialVariablesForScriptAsync(SharedTransaction transaction)
    {
        // Takes executions of the same experiment that are finished, come earlier in position,
        // belong to the same cell group and run on the same test cell. Ordering by Position means
        // a variable written by a later execution replaces one written by an earlier execution.
        var experimentResults = (await _scriptExecutionRepository.LoadAllByExperimentIdsAsync([State.ScriptExecution.Experiment.ExperimentId], transaction)
                .ConfigureAwait(false))
            .OrderBy(i => i.Position)
            .Where(i => 
                i.State.IsFinished()
                && i.Position < State.ScriptExecution.Position
                && i.Experiment.ExperimentCellGroupId == State.ScriptExecution.Experiment.ExperimentCellGroupId
                && i.TestCell.TestCellId == State.ScriptExecution.TestCell.TestCellId);

        var vars = new Dictionary<string, string>();
        foreach (var experimentResult in experimentResults)
        {
            // Reads each earlier execution's variables from its output file named
            // Output-Variables.txt.
            var newVars = await _scriptExecutionOutputRepository.LoadVariableFileAsync(experimentResult.Id, "Output-Variables.txt", transaction).ConfigureAwait(false);
            foreach (var newVar in newVars)
            {
                // The indexer overwrites duplicate keys. For example, if position 1 sets X=1 and
                // position 2 sets X=2, an execution at position 3 starts with X=2.
                vars[newVar.Key] = newVar.Value;
            }
        }

        return vars;
    }

    private async Task HandleAsync(LiveDataCollectorMessage message)
    {
        // Ends the live stream only when ForceStopLive is set. A message without it changes
        // nothing here.
        MakeSureNotDeleting();
        
        // A forced stop of live data means the controller sends no more live data for this file, so
        // the stream actor is told the data has ended.
        if (message.ForceStopLive)
        {
            await _streamActor.NotifyEndOfDataAsync(message.ScriptExecutionId, message.FileName).ConfigureAwait(false);
        }
    }

    private async Task HandleEndOfDataAsync(EndOfDataCollectorMessage message)
    {
        MakeSureNotDeleting();
        
        try
        {
            // An end message from another attempt is logged and dropped. For example, a message
            // for attempt 1 arrives while the execution is on attempt 2.
            if (message.Attempt != State.ScriptExecution.Attempt)
            {
                _logger.LogWarning("Ignoring end of data for {ScriptExecutionId}/{FileNames} because attempt does not match. Current: {CurrentAttempt}, Message: {MessageAttempt}", 
                    message.ScriptExecutionId, message.FileNames.JoinByComma(), State.ScriptExecution.Attempt, message.Attempt);
                
                return;
            }

            _logger.LogDebug("Got end of data for {ScriptExecutionId}/{FileName}", message.ScriptExecutionId, message.FileNames.JoinByComma());

            using var transaction = _transactionFactory.Create();
            
            // Statistics are reloaded from the database and written in the same transaction as the
            // import states that follow.
            await UpdateStatisticsCacheFromDatabaseAsync(_state.ScriptExecution, transaction).ConfigureAwait(false);
            await _scriptExecutionRepository.CreateOrUpdateAsync(_state.ScriptExecution, transaction).ConfigureAwait(false);
            
            foreach (var fileName in message.FileNames)
            {
                if (State.Outputs.TryGetValue(fileName, out var output))
                {
                    // An output is marked Done and ExportComplete, and its file is finished
                    // through the output manager. File names that match no known output are only
                    // logged.
                    output.Output.ImportState = ScriptExecutionOutputImportState.Done;
                    await _outputManager.TellAsync(new OutputManager.FinishOutputFile(State.ScriptExecution.Id, fileName)).ConfigureAwait(false);

                    output.Output.ExportComplete = true;
                    await _scriptExecutionOutputRepository.CreateOrUpdateAsync(output.Output, transaction).ConfigureAwait(false);
                }
                else
                {
                    _logger.LogWarning("Got end of data for a not known output: {ScriptExecutionId}/{FileName}", message.ScriptExecutionId, fileName);
                }
            }

            // Check if all data is imported
            if (State.Outputs.Values.All(o => o.Output.ImportState == ScriptExecutionOutputImportState.Done))
            {
                // All returns true for an empty Outputs collection, so an execution with no
                // outputs also gets DataCollectedOn.
                State.ScriptExecution.DataCollectedOn = DateTimeOffset.Now;
                await _scriptExecutionRepository.CreateOrUpdateAsync(State.ScriptExecution, transaction).ConfigureAwait(false);
            }
            
            transaction.Commit();

            // Streams are stopped and deletion is requested only after the commit, so they act on
            // state that has already been saved.
            await StopStreamAndRequestDeleteFilesAsync(message).ConfigureAwait(false);
        }
        catch (Exception)
        {
            // On any failure, RepairStateAsync runs for this execution before the exception is
            // rethrown. The metric and completion steps below are then skipped.
            await RepairStateAsync(State.ScriptExecution.Id).ConfigureAwait(false);
            throw;
        }

        // Clears the line count history and sends a patch only when no output has an open stream
        // left.
        if (State.Outputs.Values.All(i => i.Stream == null))
        {
            State.Metrics[LineCountMetricName].ClearHistory();
            await SetPatchShouldBeSendAsync().ConfigureAwait(false);
        }
        await StopIfCompleteAsync().ConfigureAwait(false);
    }

    private async Task StopStreamAndRequestDeleteFilesAsync(EndOfDataCollectorMessage message)
    {
        // The stream actor is told that data has ended for every file in the message. Deletion is
        // requested only for files that match a known output.
        foreach (var fileName in message.FileNames)
        {
            // Stop Stream
            await _streamActor.NotifyEndOfDataAsync(message.ScriptExecutionId, fileName).ConfigureAwait(false);
            if (State.Outputs.TryGetValue(fileName, out var output))
            {
                if (output.Stream != null)
                {
                    // The stream is stopped only if one is open, because an output may have had no
                    // stream started.
                    await output.StopStreamAsync().ConfigureAwait(false);
                }

                await RequestDeletionAsync(output, message.ControllerId, message.ScriptExecutionId, message.Attempt, fileName, "Import finished").ConfigureAwait(false);
            }
        }
    }
}
