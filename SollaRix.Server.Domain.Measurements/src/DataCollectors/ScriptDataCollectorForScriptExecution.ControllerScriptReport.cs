/*
 * Applies a controller's report on one script execution to an actor whose State holds that
 * execution and its outputs keyed by file name. Reports for another attempt are dropped. The rest
 * are applied in one unit of work: newly reported exports are recorded, in-progress imports whose
 * export vanished are canceled, and the queued, started, paused, unpaused and ended checks run in
 * that order. After commit it may abort the run on the controller and request deletions for
 * finished executions. It then sends the collected notifications, starts streams and checks
 * whether to stop.
 */
using Autofac;
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Cross;
using SollaRix.Server.Domain.Measurements.DataCollectors.Dtos;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Server.Actors;
using FluentValidation;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;
using SollaRix.Server.Contract.Notifications;
using NorraVio.Device.Messages.Scripts.Commands;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Measurements.DataCollectors;

public partial class ScriptDataCollectorForScriptExecution : Actor<ScriptDataCollectorForScriptExecutionMonitoringState>, IStreamDataResultItemSubscriptionTarget
{
    #region Message Handling

    protected async Task OnMessageAsync(SingleScriptOnController message)
    {
        MakeSureNotDeleting();

        // Exports are reduced to "file:last line" strings for a compact log entry; a null export
        // list stays null in the log.
        _logger.LogDebug("Got script information from controller {ControllerId} and script execution: {ScriptExecutionId} - Message: {Message}", message.ControllerId, message.ScriptExecution.ScriptExecutionId, new { message.ScriptExecution.ScriptExecutionEndType, message.ScriptExecution.StartedOn, message.ScriptExecution.PausedOn, message.ScriptExecution.CreatedOn, message.ScriptExecution.EndedOn, message.ScriptExecution.Parameter, Exports = message.ScriptExecution.Exports?.Select(i => $"{i.FileName}:{i.LastLineNumber}") }.SerializeWithApplicationOptions());

        // Only a non-negative attempt is compared, so a report with a negative attempt is always
        // applied. For example, attempt 3 against a current attempt 2 is logged and ignored, while
        // attempt -1 passes through.
        if (message.ScriptExecution.ScriptExecutionAttempt >= 0 && message.ScriptExecution.ScriptExecutionAttempt != State.ScriptExecution.Attempt)
        {
            _logger.LogWarning("Ignoring script execution information from controller {ControllerId} for script execution {ScriptExecutionId} because attempt {Attempt} does not match current attempt {CurrentAttempt}", message.ControllerId, message.ScriptExecution.ScriptExecutionId, message.ScriptExecution.ScriptExecutionAttempt, State.ScriptExecution.Attempt);
            return;
        }

        // The checks below only add to this list. It is sent near the end, after Commit, so a
        // failed transaction sends none of these notifications.
        var notifications = new List<NotificationObject?>();

        try
        {
            using (var uow = _transactionFactory.Create())
            {
                // A missing export list counts as empty. Each export not yet known gets a fresh
                // Id; a known one keeps its output (the controller reports every export each time,
                // and a second output of one file broke the unique index).
                foreach (var output in message.ScriptExecution.Exports ?? [])
                {
                    if (State.Outputs.ContainsKey(output.FileName))
                    {
                        continue;
                    }

                    var scriptExecutionOutput = new ScriptExecutionOutput(message.ScriptExecution.ScriptExecutionId, output.FileName, output.FieldTypes)
                    {
                        Id = Guid.NewGuid()
                    };

                    // The row is written through the shared unit of work, but State.Outputs is
                    // updated right away, before Commit is reached.
                    await _scriptExecutionOutputRepository.CreateOrUpdateAsync(scriptExecutionOutput, uow).ConfigureAwait(false);

                    State.Outputs[scriptExecutionOutput.Name] = new()
                    {
                        Output = scriptExecutionOutput
                    };
                }

                // An import still in progress whose export the controller no longer reports has lost
                // its export stream, so it is canceled and its stream stopped.
                foreach (var output in State.Outputs.Values.Where(i => i.Output.ImportState == ScriptExecutionOutputImportState.InProgress)
                             .Where(i => message.ScriptExecution.Exports?.Any(e => e.FileName == i.Output.Name) != true).ToArray())
                {
                    _logger.LogWarning("Due to the lost export {FileName} from script execution {ScriptExecutionId} the import was canceled", output.Output.Name, State.ScriptExecution.ToReferenceString());

                    if (output.Output.ImportState == ScriptExecutionOutputImportState.InProgress)
                    {
                        // The canceled state is saved in the same unit of work before the output's
                        // stream is stopped.
                        output.Output.ImportState = ScriptExecutionOutputImportState.Canceled;

                        await _scriptExecutionOutputRepository.CreateOrUpdateAsync(output.Output, uow).ConfigureAwait(false);

                        await output.StopStreamAsync().ConfigureAwait(false);
                    }
                }

                // All five checks share the unit of work and the notifications list and run in
                // this fixed order.
                await CheckScriptExecutionQueuedAsync(message, uow, notifications).ConfigureAwait(false);
                await CheckScriptExecutionStartedAsync(message, uow, notifications).ConfigureAwait(false);
                await CheckScriptExecutionPausedAsync(message, uow, notifications).ConfigureAwait(false);
                await CheckScriptExecutionUnPausedAsync(message, uow, notifications).ConfigureAwait(false);
                await CheckScriptExecutionEndedAsync(message, uow, notifications).ConfigureAwait(false);

                // Nothing is committed unless every step above completed without throwing.
                uow.Commit();
            }
        }
        catch (Exception ex)
        {
            // Any failure, including one from Commit, leads to RepairStateAsync for the current
            // execution before the exception is rethrown.
            await RepairStateAsync(State.ScriptExecution.Id).ConfigureAwait(false);

            // Rethrowing through ExceptionDispatchInfo keeps the original stack trace. The abort,
            // deletion, notification and stream steps below are skipped on this path.
            ExceptionDispatchInfo.Capture(ex).Throw();
        }

        // A run the server marks Completed, which the controller still reports without an end
        // time, is aborted on the controller for the current attempt.
        if (_state.ScriptExecution.State == ScriptExecutionState.Completed && message.ScriptExecution.EndedOn == null)
        {
            await _scriptExecutionControllerCrossDomainService.ExecuteScriptActionOnControllerAsync(new AbortScriptExecutionAction
            {
                ControllerId = _state.ScriptExecution.Channel.ControllerId,
                ScriptExecutionId = _state.ScriptExecution.Id,
                Attempt = _state.ScriptExecution.Attempt
            }).ConfigureAwait(false);
        }

        // Only exports named in this report are considered. An output whose import is Canceled or
        // Done gets a deletion request; outputs in any other import state are left alone.
        if (State.ScriptExecution.State.IsFinished())
        {
            foreach (var export in message.ScriptExecution.Exports ?? [])
            {
                if (State.Outputs.TryGetValue(export.FileName, out var state))
                {
                    if (state.Output.ImportState == ScriptExecutionOutputImportState.Canceled)
                    {
                        await RequestDeletionAsync(state, message.ControllerId, message.ScriptExecution.ScriptExecutionId, message.ScriptExecution.ScriptExecutionAttempt, state.Output.Name, "on script header found found canceled import of this script execution").ConfigureAwait(false);
                    }

                    if (state.Output.ImportState == ScriptExecutionOutputImportState.Done)
                    {
                        await RequestDeletionAsync(state, message.ControllerId, message.ScriptExecution.ScriptExecutionId, message.ScriptExecution.ScriptExecutionAttempt, state.Output.Name, "on script header found done import of this script execution").ConfigureAwait(false);
                    }
                }
            }
        }

        // With no known outputs, a finished execution has nothing to import, so deletion is
        // requested for the whole execution, passing no output state and no file name.
        if (State.ScriptExecution.State.IsFinished() && State.Outputs.Count == 0)
        {
            await RequestDeletionAsync(null, message.ControllerId, message.ScriptExecution.ScriptExecutionId, message.ScriptExecution.ScriptExecutionAttempt, null, "nothing more to import for this script execution").ConfigureAwait(false);
        }

        await _notificationService.NotifyAsync(notifications).ConfigureAwait(false);

        // These run last, after notifications: streams start only once the report is fully
        // applied, and stopping is checked after that.
        await SetPatchShouldBeSendAsync().ConfigureAwait(false);
        await StartAllStreamsAsync().ConfigureAwait(false);
        await StopIfCompleteAsync().ConfigureAwait(false);
    }

    #endregion
}
