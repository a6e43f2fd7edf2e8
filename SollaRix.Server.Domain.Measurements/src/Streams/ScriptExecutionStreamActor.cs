/*
 * Streams a script execution's stored and live output lines to client subscriptions, with each
 * step handled by the actor as a message. Subscriptions are grouped by script execution id and
 * then by file name. StartStream registers a subscription, works out its filters and its first
 * line, and posts ContinueToLoadFromDatabase to itself; each such message sends one batch from the
 * repository and posts the next, until a short batch marks the history as done. The subscription
 * then gets either a data-loaded marker followed by live lines from NotifyStreamer, or an
 * end-of-data marker once the file's import is no longer in progress. StopStream removes a
 * subscription, and any continue message still pending for it then does nothing.
 */
using System.Text.Json;
using System.Threading.Channels;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Measurements.ScriptExecutions;
using SollaRix.Server.Domain.Scripts.LuaScripts;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Actors;
using SollaRix.Server.Utils.Server.Actors.Scheduling;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Measurements.Streams;

/// <summary>
/// Actor that turns the public start, stop and notify calls into messages and keeps the
/// subscription registry that every handler reads and updates.
/// </summary>
public class ScriptExecutionStreamActor : Actor<object>,
    IScriptExecutionStreamActor
{
    private readonly ILogger<ScriptExecutionStreamActor> _logger;
    private readonly IScriptExecutionOutputRepository _scriptExecutionOutputRepository;
    private readonly ITransactionFactory _transactionFactory;
    /// <summary>
    /// Script execution id, then file name, then the subscriptions reading that file. StopStream
    /// prunes inner entries that become empty, but the notify handlers create empty entries for ids
    /// they do not know.
    /// </summary>
    private readonly Dictionary<Guid, Dictionary<string, List<ScriptExecutionStreamSubscription>>> _subscriptions = new();

    public ScriptExecutionStreamActor(ILogger<ScriptExecutionStreamActor> logger, IScriptExecutionOutputRepository scriptExecutionOutputRepository, ITransactionFactory transactionFactory) : base(logger, null)
    {
        _logger = logger;
        _scriptExecutionOutputRepository = scriptExecutionOutputRepository;
        _transactionFactory = transactionFactory;
        // One handler per message type; the public methods at the end of the class only post these
        // messages.
        Register<StartStream>(HandleAsync);
        Register<ContinueToLoadFromDatabase>(HandleAsync);
        Register<StopStream>(HandleAsync);
        Register<NotifyStreamer>(HandleAsync);
        Register<NotifyEndOfDataStreamer>(HandleAsync);
        Register<NotifyRestartOfDataStreamer>(HandleAsync);
    }

    /// <summary>
    /// Removes the subscription and then prunes the file entry and the execution entry when they
    /// become empty. An unknown subscription leaves the registry unchanged.
    /// </summary>
    private Task HandleAsync(StopStream message)
    {
        if (_subscriptions.TryGetValue(message.Subscription.Query.ScriptExecutionId, out var fileSubscriptions))
        {
            if (fileSubscriptions.TryGetValue(message.Subscription.Query.FileName, out var subscriptions))
            {
                subscriptions.Remove(message.Subscription);

                if (subscriptions.Count == 0)
                {
                    fileSubscriptions.Remove(message.Subscription.Query.FileName);
                }
            }

            // Checked even when the file name was not found, so an execution entry already left
            // empty by a notify handler is removed here too.
            if (fileSubscriptions.Count == 0)
            {
                _subscriptions.Remove(message.Subscription.Query.ScriptExecutionId);
            }
        }

        PrintSubscriptionState();
        return Task.CompletedTask;
    }

    private void PrintSubscriptionState()
    {
    }

    /// <summary>
    /// Forwards one live line to every subscription on that execution and file. An execution or
    /// file with no subscribers gets an empty entry created, and the loop does nothing.
    /// </summary>
    private async Task HandleAsync(NotifyStreamer message)
    {
        var subscriptions = _subscriptions
            .TryGetValueOrCreate(message.ScriptExecutionId, () => new Dictionary<string, List<ScriptExecutionStreamSubscription>>())
            .TryGetValueOrCreate(message.FileName, () => new List<ScriptExecutionStreamSubscription>());

        foreach (var subscription in subscriptions)
        {
            // A subscription still sending its stored history is skipped, so live lines are not
            // mixed into the middle of its batches.
            if (subscription.FinishedLoadingDataFromDatabase == false)
            {
                continue;
            }

            await InitializeVariablesIfNeededAsync(subscription).ConfigureAwait(false);
            await subscription.SendToClientAsync([message.Line]).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Loads the input and output variable files once per subscription and passes them on through
    /// UpdateLuaVariables. It returns at once when VariablesInitialized is already set.
    /// </summary>
    private async ValueTask InitializeVariablesIfNeededAsync(ScriptExecutionStreamSubscription subscription)
    {
        if (subscription.VariablesInitialized)
        {
            return;
        }

        using var transaction = _transactionFactory.CreateRead();
        var inputVars = await _scriptExecutionOutputRepository
            .LoadVariableFileAsync(subscription.Query.ScriptExecutionId, "Input-Variables.txt", transaction)
            .ConfigureAwait(false);

        var outputVars = await _scriptExecutionOutputRepository
            .LoadVariableFileAsync(subscription.Query.ScriptExecutionId, "Output-Variables.txt", transaction)
            .ConfigureAwait(false);

        subscription.UpdateLuaVariables(inputVars, outputVars);
        transaction.Commit();
    }

    /// <summary>
    /// Sends a beginning-of-data line to every subscription of the execution, across all its files,
    /// whether or not they are still loading or canceled.
    /// </summary>
    private async Task HandleAsync(NotifyRestartOfDataStreamer message)
    {
        var subscription = _subscriptions
            .TryGetValueOrCreate(message.ScriptExecutionId, () => new Dictionary<string, List<ScriptExecutionStreamSubscription>>());

        foreach (var subscriptions in subscription.Values)
        {
            foreach (var scriptExecutionStreamSubscription in subscriptions)
            {
                await scriptExecutionStreamSubscription.SendBeginningOfDataLineAsync().ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Only subscriptions that are not canceled and have finished their history get the end-of-data
    /// marker; those still loading get one later from SendRequestedBatchAsync.
    /// </summary>
    private async Task HandleAsync(NotifyEndOfDataStreamer message)
    {
        var subscriptions = _subscriptions
            .TryGetValueOrCreate(message.ScriptExecutionId, () => new Dictionary<string, List<ScriptExecutionStreamSubscription>>())
            .TryGetValueOrCreate(message.FileName, () => new List<ScriptExecutionStreamSubscription>());

        foreach (var subscription in subscriptions)
        {
            if (subscription.Canceled == false && subscription.FinishedLoadingDataFromDatabase)
            {
                await SendEndOfDataAsync(subscription).ConfigureAwait(false);
            }
        }
    }

    private static async Task SendEndOfDataAsync(ScriptExecutionStreamSubscription subscription)
    {
        await subscription.SendEndOfDataToClientAsync().ConfigureAwait(false);
    }


    /// <summary>
    /// The subscription is added before its position is computed, so the ContinueToLoadFromDatabase
    /// posted by PrepareStreamAndContinueAsync finds it in the registry.
    /// </summary>
    private async Task HandleAsync(StartStream message)
    {
        _subscriptions
            .TryGetValueOrCreate(message.Subscription.Query.ScriptExecutionId, () => new Dictionary<string, List<ScriptExecutionStreamSubscription>>())
            .TryGetValueOrCreate(message.Subscription.Query.FileName, () => new List<ScriptExecutionStreamSubscription>())
            .Add(message.Subscription);
        await PrepareStreamAndContinueAsync(message.Subscription).ConfigureAwait(false);
        PrintSubscriptionState();
    }

    private async Task HandleAsync(ContinueToLoadFromDatabase arg)
    {
        // A subscription removed by StopStream while a continue message was queued is no longer in
        // any list, so the batch chain stops here.
        if (_subscriptions.Values.SelectMany(i => i.Values).SelectMany(s => s).Contains(arg.Subscription) == false)
        {
            return;
        }

        if (arg.Subscription.Canceled)
        {
            return;
        }

        await SendRequestedBatchAsync(arg.Subscription).ConfigureAwait(false);
    }

    /// <summary>
    /// Sets the subscription's filters and start line in one read transaction, then posts the first
    /// batch request instead of loading data here.
    /// </summary>
    private async Task PrepareStreamAndContinueAsync(ScriptExecutionStreamSubscription subscription)
    {
        using var transaction = _transactionFactory.CreateRead();
        var filter = subscription.Query.Filters;
        // Relative filter ranges are measured against the latest line of the file, read with no
        // filters, and the ranges are then split into per-field combinations by Pair.
        if (filter != null)
        {
            var lastLine = await _scriptExecutionOutputRepository.GetLatestLinesAsync(
                subscription.Query.ScriptExecutionId,
                subscription.Query.FileName,
                [],
                transaction).ConfigureAwait(false);

            var filters = CalculateRelativeFilterToAbsolute(filter, lastLine).ToArray();
            subscription.Filters = Pair(filters);
        }
        else
        {
            subscription.Filters = [];
        }

        if (subscription.Query.FromLineNumber < 0)
        {
            var lastLine = await _scriptExecutionOutputRepository.GetLatestLinesAsync(
                subscription.Query.ScriptExecutionId,
                subscription.Query.FileName,
                subscription.Filters,
                transaction).ConfigureAwait(false);

            subscription.CurrentFromPosition = (lastLine?.LineNumber ?? 0) + subscription.Query.FromLineNumber + 1;
        }

        // With no stored lines and FromLineNumber -1 the result above is 0 - 1 + 1 = 0, so the
        // start falls back to the line MaxLines from the end, or to 0 when there is none.
        if (subscription.CurrentFromPosition == null || subscription.CurrentFromPosition == 0)
        {
            var line = await _scriptExecutionOutputRepository.GetNthLineFromBackAsync(
                subscription.Query.ScriptExecutionId,
                subscription.Query.FileName,
                subscription.Filters,
                subscription.Query.MaxLines,
                transaction).ConfigureAwait(false);

            if (line != null)
            {
                subscription.CurrentFromPosition = line.LineNumber;
            }
            else
            {
                subscription.CurrentFromPosition = 0;
            }
        }

        transaction.Commit();

        // Not awaited, so this handler finishes before the first batch is handled as a separate
        // message.
        this.TellAsync(new ContinueToLoadFromDatabase(subscription)).DoNotWait(_logger, "Continue send initial data to stream");
    }

    /// <summary>
    /// Sends one batch and then either posts the next batch request or ends the history phase.
    /// </summary>
    private async Task SendRequestedBatchAsync(ScriptExecutionStreamSubscription subscription)
    {
        using var transaction = _transactionFactory.CreateRead();

        if (subscription.CurrentFromPosition == null)
        {
            throw new ArgumentNullException(nameof(subscription.CurrentFromPosition));
        }

        var currentFrom = subscription.CurrentFromPosition.Value;

        if (subscription.Canceled == false)
        {
            // A batch shorter than this size ends the history. When the remaining count is an
            // exact multiple of it, the last request returns 0 lines and an empty array is still
            // sent.
            const uint batchSize = 7500;

            var lines = await _scriptExecutionOutputRepository
                .GetLinesOrderedByLineNumberAsync(
                    subscription.Query.ScriptExecutionId,
                    subscription.Query.FileName,
                    subscription.RelevantFields,
                    currentFrom,
                    batchSize,
                    subscription.Filters,
                    null,
                    transaction)
                .ConfigureAwait(false);

            if (lines.Any())
            {
                subscription.CurrentFromPosition = lines.Last().LineNumber + 1;
                await InitializeVariablesIfNeededAsync(subscription).ConfigureAwait(false);
            }

            if (lines.Length == 0 || (uint)lines.Length < batchSize)
            {
                subscription.FinishedLoadingDataFromDatabase = true;
            }

            await subscription.SendToClientAsync(lines.Select(i => i.ToDto(true)).ToArray()).ConfigureAwait(false);
        }

        // Each batch is posted as its own message instead of looping here, so the checks in the
        // continue handler run again before every batch.
        if (subscription.FinishedLoadingDataFromDatabase == false)
        {
            this.TellAsync(new ContinueToLoadFromDatabase(subscription)).DoNotWait(_logger, "continue stream");
        }
        else
        {
            // The import state of the stored file decides what comes after the history. A missing
            // file record or an import still in progress means more lines may come live.
            var sotredFile = (await _scriptExecutionOutputRepository.LoadAllByScriptExecutionAsync(subscription.Query.ScriptExecutionId, transaction).ConfigureAwait(false))
                .FirstOrDefault(i => i.Name == subscription.Query.FileName);
            if (sotredFile?.ImportState is null or ScriptExecutionOutputImportState.InProgress)
            {
                var lastLine = await _scriptExecutionOutputRepository.GetLatestLinesAsync(
                    subscription.Query.ScriptExecutionId,
                    subscription.Query.FileName,
                    [],
                    transaction).ConfigureAwait(false);

                // The number of the latest unfiltered line goes with the marker, or null when the
                // file has no lines.
                await subscription.SendDataLoadedAndStartLiveDataToClientAsync(lastLine?.LineNumber).ConfigureAwait(false);
            }
            else
            {
                await subscription.SendEndOfDataToClientAsync().ConfigureAwait(false);
            }
        }

        transaction.Commit();
    }

    /// <summary>
    /// Groups the filters by field name and builds every combination that takes one filter from
    /// each field. With field A ranges a1 and a2 and field B range b1, the result is [a1, b1] and
    /// [a2, b1].
    /// </summary>
    private List<List<ScriptExecutionStreamSubscriptionFilter>> Pair(IEnumerable<ScriptExecutionStreamSubscriptionFilter> filters)
    {
        // With no filters at all the recursion returns one empty combination; the Where drops it,
        // so the result is then an empty list.
        return GetCombinations(filters.GroupBy(i => i.FieldName).OfType<IEnumerable<ScriptExecutionStreamSubscriptionFilter>>().ToList(), 0)
            .Where(i => i.Any())
            .ToList();
    }

    /// <summary>
    /// Recursive cartesian product: combinations of the later groups are built first, and each item
    /// of the current group is then put in front of each of them. The result count is the product
    /// of the group sizes.
    /// </summary>
    private static List<List<ScriptExecutionStreamSubscriptionFilter>> GetCombinations(IList<IEnumerable<ScriptExecutionStreamSubscriptionFilter>> arrays, int index)
    {
        var result = new List<List<ScriptExecutionStreamSubscriptionFilter>>();

        // Base case: If index equals the number of arrays, add an empty list to result (this will be used for combination) and return
        if (index == arrays.Count())
        {
            result.Add([]);
            return result;
        }

        var next = GetCombinations(arrays, index + 1);

        // Loop through each element of the current array
        foreach (var item in arrays[index])
        {
            // For each combination found so far
            foreach (var combination in next)
            {
                // Create a new list adding the current element and the combination from the next level
                var newCombination = new List<ScriptExecutionStreamSubscriptionFilter> { item };
                newCombination.AddRange(combination);
                result.Add(newCombination);
            }
        }

        return result;
    }

    /// <summary>
    /// Turns client ranges into absolute ranges. A relative start becomes the last line's value
    /// plus the offset, a relative end leaves the range open-ended, and a missing start becomes
    /// double.MinValue.
    /// </summary>
    private IEnumerable<ScriptExecutionStreamSubscriptionFilter> CalculateRelativeFilterToAbsolute(ChartSeriesValueFilterDto[] filter, ScriptExecutionOutputLine? lastLine)
    {
        if (filter == null || filter.Length == 0)
        {
            yield break;
        }

        foreach (var singleFilter in filter)
        {
            foreach (var range in singleFilter.Ranges)
            {
                if (range.FilterTypeFrom == ChartSeriesValueFilterTypeDto.RelativeFromLast || range.FilterTypeTo == ChartSeriesValueFilterTypeDto.RelativeFromLast)
                {
                    // A field missing from the line counts as "0", so a relative start is then
                    // taken from zero. With no stored line there is nothing to measure relative
                    // values against, so the relative range is dropped; absolute ranges still apply.
                    var lastLineValue = lastLine?.Values.GetValueOrDefault(singleFilter.FieldName, "0");
                    if (lastLineValue == null)
                    {
                        continue;
                    }

                    var newFrom = range.FieldValueFrom;

                    if (range.FilterTypeFrom == ChartSeriesValueFilterTypeDto.RelativeFromLast)
                    {
                        // With the last value "120" and a relative start of -20, the absolute
                        // start is 100; a missing offset counts as 0, so the start is the last
                        // value itself.
                        newFrom = lastLineValue.ToDoubleWithDefault(0) + (range.FieldValueFrom ?? 0);
                    }

                    double? newTo = range.FieldValueTo;

                    if (range.FilterTypeTo == ChartSeriesValueFilterTypeDto.RelativeFromLast)
                    {
                        // Any relative end drops the upper bound, so the range also takes in
                        // values that arrive after the stream starts.
                        newTo = null;
                    }

                    yield return new ScriptExecutionStreamSubscriptionFilter(
                        singleFilter.FieldName,
                        newFrom ?? double.MinValue,
                        newTo);
                }
                else
                {
                    // Absolute ranges must have an upper bound: reading FieldValueTo.Value on a
                    // null value throws an InvalidOperationException.
                    ArgumentNullException.ThrowIfNull(nameof(range.FieldValueTo));
                    yield return new ScriptExecutionStreamSubscriptionFilter(
                        singleFilter.FieldName,
                        range.FieldValueFrom ?? double.MinValue,
                        range.FieldValueTo.Value);
                }
            }
        }
    }

    /// <summary>
    /// Logs the failing message together with the exception.
    /// </summary>
    protected override void OnException(object message, Exception exception)
    {
        _logger.LogError(exception, "Error in script execution because of: {Message}", message);
    }

    protected override Task<object> GenerateStateAsync()
    {
        return Task.FromResult<object>(new { Error = "not implemented" });
    }

    /// <summary>
    /// Each public method only posts a message; the work happens later in the matching handler.
    /// </summary>
    public async Task StartAsync(ScriptExecutionStreamSubscription subscription)
    {
        await this.TellAsync(new StartStream(subscription)).ConfigureAwait(false);
    }

    public async Task StopAsync(ScriptExecutionStreamSubscription subscription)
    {
        await this.TellAsync(new StopStream(subscription)).ConfigureAwait(false);
    }

    public async Task NotifyAsync(Guid scriptExecutionId, int attempt, string fileName, ScriptExecutionOutputLineDto line)
    {
        await this.TellAsync(new NotifyStreamer(scriptExecutionId, attempt, fileName, line)).ConfigureAwait(false);
    }

    public async Task NotifyEndOfDataAsync(Guid scriptExecutionId, string fileName)
    {
        await this.TellAsync(new NotifyEndOfDataStreamer(scriptExecutionId, fileName)).ConfigureAwait(false);
    }

    public async Task NotifyRestartAsync(Guid scriptExecutionId)
    {
        await this.TellAsync(new NotifyRestartOfDataStreamer(scriptExecutionId)).ConfigureAwait(false);
    }

    protected record struct ContinueToLoadFromDatabase(ScriptExecutionStreamSubscription Subscription);
}
