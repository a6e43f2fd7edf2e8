using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;
using SollaRix.Server.Domain.Measurements.Contract.ScriptLogs;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Server.Actors;
using SollaRix.Server.Utils.Server.Database;
using NorraVio.Device.Messages.Scripts.Commands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Measurements.DataCollectors;

public partial class
    ScriptDataCollectorForScriptExecution : Actor<ScriptDataCollectorForScriptExecutionMonitoringState>,
    IStreamDataResultItemSubscriptionTarget
{
    private async Task<HandleDataInDatabaseResult> HandleDataInDatabaseAsync(
        IEnumerable<DataCollectorMessage> data
    )
    {
        // One transaction covers the whole batch. The using disposes it on every exit path,
        // including exceptions.
        using var transaction = _transactionFactory.Create();
        HandleDataInDatabaseResult result = new HandleDataInDatabaseResult();
        HashSet<string> alreadySentNewData = new HashSet<string>();
        foreach (var message in data)
        {
            /*
             * I have nowhere better for this than here. Some languages (MALTAB) write invalid json so I have to replace it manually here
             */
            var outputState = State.Outputs[message.FileName];
            // Lines from any attempt other than the current one are dropped before any handler
            // runs, so they never change progress, errors, output state or stored data.
            if (message.Attempt != State.ScriptExecution.Attempt)
            {
                _logger.LogWarning(
                    "Ignoring data line for script execution {ScriptExecutionId} and {FileName} because attempt {Attempt} does not match current attempt {CurrentAttempt}",
                    message.ScriptExecutionId,
                    message.FileName,
                    message.Attempt,
                    State.ScriptExecution.Attempt);
                continue;
            }

            foreach (var kp in message.Values)
            {
                // dbLine takes this same Values dictionary, so the replacement has to happen
                // before the line is built and stored.
                if (kp.Value == "-nan(ind)")
                {
                    message.Values[kp.Key] = "NaN";
                }
            }

            var dbLine = new ScriptExecutionOutputLine()
            {
                ScriptExecutionId = message.ScriptExecutionId,
                FileName = message.FileName,
                LineNumber = message.LineNumber,
                Values = message.Values,
                StoredAt = DateTimeOffset.UtcNow
            };
            bool hasWithWrongLineNumberHandled = false;
            bool brokenStreamHandled = false;

            // These handlers run before the Record check, so lines that are not recorded still
            // drive log errors, progress, temperature control and output variables.
            await HandleLogErrorsAsync(message, ref result).ConfigureAwait(false);
            // request temperature is not clean because it can possibly do the request multiple times but we do not care
            result = await HandleProgressAsync(message, result).ConfigureAwait(false);
            await HandleTemperatureControllerAsync(message, ref result).ConfigureAwait(false);

            await HandleOutputVariablesAsync(message).ConfigureAwait(false);

            // Unrecorded lines are returned with ShouldExport false and are never stored, and they
            // skip the line-number check, so NextExpectedLineNumber stays as it was.
            if (!message.Record)
            {
                result.Lines.Add(new DataCollectorResult()
                {
                    FileName = dbLine.FileName,
                    OutputState = outputState,
                    Line = dbLine,
                    ShouldExport = false,
                });
                continue;
            }

            /*
             * There is possibly an issue with this wrong-lineUTC-number-detection on hot-reconnect where lines may come late and get lost.
             * Will be implemented if it happens. This is merely a safety mechanism. If it happens  just warning will be displayed
             * for now. If it happens the plan is: replace HotSwapping with an mechanism that suspends script execution first (could
             * actually be a feature and in this case this entire subsystem here would not be broken...). Or let them finish in a hacky way and
             * then hot-swap state but make sure that all unprocessed late data is lost (should always be at the beginning, data is sorted for smooth serval loading)...
             */
            if (dbLine.LineNumber > outputState.NextExpectedLineNumber)
            {
                // BrokenImport is set on the first gap, so this error and the patch request happen
                // only once per file.
                if (outputState != null && !outputState.BrokenImport && !outputState.IgnoreMissingLineNumbers)
                {
                    _logger.LogError(
                        "Skipped line number from {ExpectedLineNumber} to {ReceivedLineNumber} on writing {ScriptExecutionId} and {FileName}. This should not happen. This error is only shown once per file",
                        outputState.NextExpectedLineNumber,
                        dbLine.LineNumber,
                        dbLine.ScriptExecutionId,
                        dbLine.FileName
                    );
                    outputState.BrokenImport = true;

                    await SetPatchShouldBeSendAsync().ConfigureAwait(false);
                }

                // Once the import is broken, every later line with a gap is marked to cancel the
                // stream and is not stored.
                brokenStreamHandled = outputState.BrokenImport;
            }

            /*
             * Possible edge-case in database where a change from the filesystem is not processed but that should be unlikely
             */
            if (dbLine.LineNumber < outputState.NextExpectedLineNumber)
            {
                _logger.LogWarning(
                    "Got already received line number {ReceivedLineNumber}, but expected {ExpectedLineNumber} on writing {ScriptExecutionId} and {FileName}",
                    dbLine.LineNumber,
                    outputState.NextExpectedLineNumber,
                    dbLine.ScriptExecutionId,
                    dbLine.FileName);
                // Lines at or below an already seen number are not stored and leave the expected
                // counter unchanged.
                hasWithWrongLineNumberHandled = true;
            }

            // The counter moves only for a line that arrives in order. For example, with 5
            // expected and line 5 received, the next expected is 6. It changes in memory before
            // the commit.
            if (!hasWithWrongLineNumberHandled && !brokenStreamHandled)
            {
                //we reserve the slot in memory already because when we do not do it here it could happen that it is used by multiple connections
                // this could be cleaned up on disconnect if file changes but lets make this easy
                outputState.NextExpectedLineNumber = dbLine.LineNumber + 1;
            }

            // could the connection be unstable and the data comes in multiple time ... do we care? is it not idempotent? ... do we care?
            bool shouldExport = !hasWithWrongLineNumberHandled && !brokenStreamHandled;
            var resultState = new DataCollectorResult()
            {
                FileName = dbLine.FileName,
                OutputState = outputState,
                Line = dbLine,
                ShouldExport = shouldExport,
                ShouldCancelAndIgnoreThisLine = brokenStreamHandled
            };

            // Only one "new data" notification goes out per file per batch, however many lines
            // that file gets.
            if (shouldExport && !alreadySentNewData.Contains(dbLine.FileName))
            {
                result.Notifications.Add(new NotificationObject(
                    nameof(ScriptExecutionOutput),
                    null,
                    "new data",
                    new OutputQueryContext()
                    {
                        ScriptExecutionId = dbLine.ScriptExecutionId,
                        FileName = dbLine.FileName,
                    }
                ));
                alreadySentNewData.Add(dbLine.FileName);
            }

            result.Lines.Add(resultState);
        }

        State.Metrics.ForceRemoveOld();

        // Only lines marked for export are written. Skipped, duplicate, broken-stream and
        // unrecorded lines stay out of the database but remain in result.Lines.
        var linesForCreate = result.Lines.Where(i => i.ShouldExport)
            .Select(i => i.Line)
            .ToList();

        // The repository is not called when the batch has nothing to store.
        if (linesForCreate.Any())
        {
            try
            {
                await _scriptExecutionOutputRepository.CreateLinesAsync(linesForCreate, transaction)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // The wrapped exception leaves the method before Commit, so neither the lines nor
                // the execution state are committed.
                throw new Exception("Could not save data collector lines", e);
            }
        }

        // The execution is saved only when an error change or a temperature request flagged it,
        // and it shares the transaction with the lines.
        if (result.SaveScriptExecutionAndNotifyExperimentBecauseOfErrorChange ||
            result.SaveScriptExecutionAndRequestTemperature)
        {
            await _scriptExecutionRepository.CreateOrUpdateAsync(State.ScriptExecution, transaction)
                .ConfigureAwait(false);
        }

        // Commit comes after both writes, so lines and execution state are committed together.
        transaction.Commit();
        return result;
    }
}
