/*
 * Runs one script execution as an actor: lifecycle messages (created, started, paused, resumed,
 * ended) update the in-memory state and the repository, and each change pushes the state DTO to
 * every connected server. Incoming file data is turned into numbered output lines, which go to
 * live stream subscribers and are then stored. A new subscriber first catches up from stored lines
 * in pages of 5000, driven by ContinueStreamData messages the actor sends to itself, and is then
 * marked live. Mark-as-transferred messages delete stored lines a few at a time and requeue
 * themselves until nothing is left. After that the export or the whole script is removed and the
 * actor stops. The handlers share _state, _connections and _servers.
 */
using System.Collections.Concurrent;
using NorraVio.Core.Actors;
using NorraVio.Core.Extensions;
using NorraVio.Core.Message;
using NorraVio.Core.Observers;
using NorraVio.Core.Serialization;
using NorraVio.Persistance.Models;
using NorraVio.Scripts.Commands;
using NorraVio.Scripts.Data;
using NorraVio.Scripts.Dtos;
using NorraVio.Scripts.Extensions;
using NorraVio.Scripts.Messages;
using NorraVio.Scripts.State;
using NorraVio.Scripts.Subscriptions;
using NorraVio.Server.Messages;
using Microsoft.Extensions.Logging;

namespace NorraVio.Scripts;

/// <summary>
/// Every message type is bound to its handler in the constructor; OnException is overridden so that
/// a failing handler is logged instead of rethrown.
/// </summary>
public class ScriptActor : Actor
{
    /// <summary>
    /// Holds times, end type, parameters and one ExportState per file name. Its ToDto result is
    /// what servers and the state query receive.
    /// </summary>
    private readonly ScriptExecutionState _state;
    private readonly IScriptActorParent _parent;
    private readonly ILogger<ScriptActor> _logger;
    private readonly IDataRepository _dataRepository;
    public ScriptExecutionId ScriptExecutionId { get; }

    /// <summary>
    /// While IsLive is false, a subscription is still catching up from stored data. Once it is
    /// true, it gets new lines directly from HandleScriptFileDataAsync.
    /// </summary>
    private readonly List<StreamDataSubscription> _connections = new();
    /// <summary>
    /// Keyed by NetworkConnectionId, so a second ServerConnected with the same id replaces the
    /// earlier entry.
    /// </summary>
    private readonly Dictionary<string, ServerConnected> _servers = new();
    /// <summary>
    /// Turns each ScriptFileData into the values of one output line, using the file's ExportState
    /// and the execution state.
    /// </summary>
    private readonly ExportProcessor _exportProcessor = new();

    public ScriptActor(ScriptActorOptions options, ILogger<ScriptActor> logger,
        IDataRepository dataRepository, ScriptActorScheduler scheduler) : base(logger, scheduler)
    {
        ScriptExecutionId = options.Id;
        // Only the Id is known at construction; everything else is filled in by lifecycle messages
        // or by RestoreState.
        _state = new ScriptExecutionState
        {
            Id = options.Id,
        };
        _parent = options.Parent;
        _logger = logger;
        _dataRepository = dataRepository;
        Register<ScriptCreated>(HandleScriptCreatedAsync);
        Register<ScriptStarted>(HandleScriptStartedAsync);
        Register<ScriptEnded>(HandleScriptEndedAsync);
        Register<ScriptPaused>(HandleScriptPausedAsync);
        Register<ScriptResumed>(HandleScriptResumedAsync);
        Register<ScriptFileHeader>(HandleScriptFileHeaderAsync);
        // ScriptFileData is handled in batches: the handler receives an array, with 50 passed as
        // the batch limit.
        RegisterBatch<ScriptFileData>(HandleScriptFileDataAsync, 50);
        Register<MarkScriptDataAsTransferredToServer>(HandleMarkTransferredAsync);
        Register<Subscribe>(HandleStartStreamAsync);
        Register<Unsubscribe>(HandleEndStreamAsync);
        Register<ContinueStreamData>(HandleContinueStreamAsync);
        Register<SendEndOfDataIfLive>(HandleSendEndOfDataAsync);
        
        Register<ServerConnected>(HandleServerConnectedAsync);
        Register<ServerDisconnected>(HandleServerDisconnectedAsync);
        Register<ServerDecoupled>(HandleServerDecoupledAsync);
        
        RegisterQuery<ControllerRequestScriptState, ScriptExecutionOverviewDto>(HandleGetScriptStateAsync);
        
        // Runs after every handler is registered and rebuilds times, parameters and exports from
        // what the repository already holds for this id.
        if (options.RestoreScript)
        {
            RestoreState();
        }

        MetricsEnabled = false;
    }

    /// <summary>
    /// Sent to the actor itself, so the end-of-file notice is queued behind messages that are
    /// already waiting.
    /// </summary>
    private record SendEndOfDataIfLive(string FileName);

    private async Task HandleSendEndOfDataAsync(SendEndOfDataIfLive message)
    {
        LogIt(message.FileName, "SendEndOfDataIfLive");
        var fileName = message.FileName;
        // Only live, non-canceled subscriptions for this file get end of file here. A subscription
        // still catching up gets it later, from HandleContinueStreamAsync once it reaches the end
        // and sees EndedOn set.
        var filtered =
            from i in _connections
            where i.Request.FileName == fileName
                  && i is { IsLive: true, Canceled: false }
            select i;
        foreach (var subscription in filtered)
        {
            await subscription.SendEndOfFileAsync(ScriptExecutionId, fileName).ConfigureAwait(false);
        }
    }

    private Task<ScriptExecutionOverviewDto> HandleGetScriptStateAsync(ControllerRequestScriptState arg)
    {
        return Task.FromResult(_state.ToDto());
    }

    private void RestoreState()
    {
        // If the repository has no script with this id, the restored state is marked Aborted with
        // the current time as EndedOn.
        var options = _dataRepository.GetAllScripts().FirstOrDefault(i => i.Id == _state.Id);
        var exports = from i in _dataRepository.GetAllHeader() where i.ScriptExecutionId == _state.Id select i;

        if (options != null)
        {
            _state.EndedOn = options.EndedOn;
            _state.StartedOn = options.StartedOn;
            _state.ScriptExecutionEndType = options.ScriptExecutionEndType;
            _state.Parameter = options.Parameter;
        }

        if (options == null)
        {
            _state.ScriptExecutionEndType = ScriptExecutionEndType.Aborted;
            _state.EndedOn = DateTimeOffset.Now;
        }

        // Each stored header for this execution becomes an ExportState. Its LastLineNumber comes
        // from the repository, so new lines are numbered after the stored ones. A repeated file
        // name keeps the first header.
        foreach (var export in exports)
        {
            if (!_state.Exports.ContainsKey(export.FileName))
            {
                var lastLineNumber = _dataRepository.GetLastLineNumber(export);
                _state.Exports[export.FileName] = new ExportState(export.FileName, export)
                {
                    LastLineNumber = lastLineNumber
                };
            }
        }
    }

    protected virtual async Task HandleScriptCreatedAsync(ScriptCreated message)
    {
        LogIt("ScriptCreated");
        var parameter = new ScriptExecutionParameter(
            message.Configuration.ExperimentId,
            message.Configuration.ExperimentName,
            message.Configuration.CellGroupId,
            message.Configuration.CellGroupName,
            message.Configuration.ScriptId,
            message.Configuration.ScriptName);

        _state.Parameter = parameter;
        // The script row is created with the current time before the state is pushed to servers.
        _dataRepository.CreateScript(message.Configuration.ScriptExecutionId, parameter, DateTimeOffset.Now);
        await SendToServersAsync(_state.ToDto()).ConfigureAwait(false);
    }

    protected virtual async Task HandleScriptStartedAsync(ScriptStarted message)
    {
        LogIt("ScriptStarted");
        _state.StartedOn = DateTimeOffset.Now;
        _dataRepository.StartScript(message.Configuration.ScriptExecutionId, _state.StartedOn.Value);
        await SendToServersAsync(_state.ToDto()).ConfigureAwait(false);
    }

    protected virtual async Task HandleScriptEndedAsync(ScriptEnded message)
    {
        LogIt("ScriptEnded");
        _state.EndedOn = DateTimeOffset.Now;
        _state.ScriptExecutionEndType = message.ScriptExecutionEndType;

        // Only exports that have both LastDiffT and LastT are logged.
        foreach (var (exportName, export) in _state.Exports)
        {
            if (export?.LastDiffT != null && export.LastT != null)
            {
                _logger.LogInformation(
                    "Script {ScriptExecutionId}/{FileName} finished with last t {LastT} and diff t_unix - current: {LastDiffT}",
                    message.Configuration.ScriptExecutionId, exportName, export.LastT, export.LastDiffT);
            }
        }

        _dataRepository.FinishScript(message.Configuration.ScriptExecutionId, _state.EndedOn.Value,
            message.ScriptExecutionEndType);
        // The file names are copied before the awaits, so the end-of-data loop works on a fixed
        // list.
        var fileNames = _state.Exports.Keys.ToArray();
        await SendToServersAsync(_state.ToDto()).ConfigureAwait(false);

        foreach (var fileName in fileNames)
        {
            // End of data is queued as one self-message per file rather than sent here. Each one
            // reaches only the subscriptions that are live when it is handled.
            await TellAsync(new SendEndOfDataIfLive(fileName)).ConfigureAwait(false);
        }
    }

    protected virtual async Task HandleScriptPausedAsync(ScriptPaused c)
    {
        _state.PausedOn = DateTimeOffset.Now;
        await SendToServersAsync(_state.ToDto()).ConfigureAwait(false);
        // Every subscription, live or still catching up, is told about the pause.
        foreach (var connection in _connections)
        {
            await connection.SendPausedScriptAsync(connection.Request.ScriptExecutionId, connection.Request.FileName)
                .ConfigureAwait(false);
        }
    }

    protected virtual async Task HandleScriptResumedAsync(ScriptResumed c)
    {
        _state.PausedOn = null;
        await SendToServersAsync(_state.ToDto()).ConfigureAwait(false);
    }

    /// <summary>
    /// A line gets LastLineNumber + 1, but only recorded lines advance the counter. Example: with
    /// LastLineNumber 10, the Record values true, false, true give line numbers 11, 12, 12, and
    /// LastLineNumber ends at 12.
    /// </summary>
    protected virtual async Task HandleScriptFileDataAsync(ScriptFileData[] messages)
    {
        LogIt(messages.First().FileName, "ScriptFileData.first");
        var lines = new List<ScriptExecutionOutputLineDto>(messages.Length);
        foreach (var data in messages)
        {
            try
            {
                // The indexer throws if no header was received for this file. The wrapped
                // exception carries the serialized data and aborts the whole batch before anything
                // is sent or stored; OnException then logs it.
                var export = _state.Exports[data.FileName];
                var values = _exportProcessor.ToTargetData(export, data, _state);
                var line = new ScriptExecutionOutputLineDto
                {
                    ScriptExecutionId = data.ScriptExecutionId,
                    FileName = data.FileName,
                    Values = values,
                    LineNumber = export.LastLineNumber + 1,
                    Record = data.Record,
                    Header = export.Header
                };
                lines.Add(line);
                
                if (data.Record)
                {
                    export.LastLineNumber = line.LineNumber;
                }
            }
            catch (Exception exception)
            {
                throw new Exception("Failed handling script file data: " + data.Serialize(), exception);
            }
        }

        // Lines are sent to live subscribers first and only then stored by AddData.
        foreach (var line in lines)
        {
            await SendToLiveSubscriberAsync(new NewExportDataDto(
                    line.ScriptExecutionId,
                    line.FileName,
                    line.LineNumber,
                    line.Values,
                    line.Record))
                .ConfigureAwait(false);
        }

        _dataRepository.AddData(lines);
    }

    private async Task SendToLiveSubscriberAsync(NewExportDataDto data)
    {
        foreach (var connection in _connections)
        {
            if (connection.IsLive && connection.Request.FileName == data.FileName &&
                   connection.Request.ScriptExecutionId == data.ScriptExecutionId)
            {
                // When SendAsync returns false, the subscription leaves live forwarding and
                // becomes one of those yielded by GetNextNotLiveButActiveSubscriptions.
                if (!await connection.SendAsync(data).ConfigureAwait(false))
                {
                    connection.IsLive = false;
                }
            }
        }
    }

    protected virtual Task HandleScriptFileHeaderAsync(ScriptFileHeader message)
    {
        LogIt(message.FileName, "ScriptFileHeader");
        // A repeated header only logs a warning and keeps the existing export and its numbering.
        // The state DTO is sent in both cases.
        if (_state.Exports.ContainsKey(message.FileName))
        {
            _logger.LogWarning("File {FileName} for script {ScriptExecutionId} already exists",
                message.FileName, message.Configuration.ScriptExecutionId);
        }
        else
        {
            var header = _dataRepository.AddHeader(message.Configuration, message.FileName, message.FieldListType);
            _state.Exports[message.FileName] = new ExportState(message.FileName, header);
        }

        return SendToServersAsync(_state.ToDto());
    }

    protected virtual async Task HandleMarkTransferredAsync(MarkScriptDataAsTransferredToServer message)
    {
        LogIt(message.FileName ?? "all", $"MarkScriptDataAsTransferredToServer until: {message.UntilLineNumber}");
        // With UntilLineNumber, stored lines up to that number are deleted. Without it, all lines
        // are deleted and then the export, or the whole script if no file name is given, is
        // removed.
        if (message.UntilLineNumber.HasValue)
        {
            await DeleteUntilAsync(message).ConfigureAwait(false);
        }
        else
        {
            await DeleteAllLinesAsync(message).ConfigureAwait(false);
        }
    }

    private Task DeleteUntilAsync(MarkScriptDataAsTransferredToServer message)
    {
        if (string.IsNullOrWhiteSpace(message.FileName))
            throw new ArgumentNullException(nameof(message.FileName));
        if (message.UntilLineNumber == null)
            throw new ArgumentNullException(nameof(message.UntilLineNumber));
        // Each call deletes only part of the range. A positive count requeues the same message
        // without awaiting it, so deletion goes on in later turns and other messages can run in
        // between. Once a call deletes nothing, the export stays in place.
        var deleted =
            _dataRepository.DeleteFewOutputDataUntil(message.ScriptExecutionId, message.FileName,
                message.UntilLineNumber.Value);
        if (deleted > 0)
        {
            TellAsync(message).DoNotWait(_logger, "Requeue delete data until");
        }
        

        return Task.CompletedTask;
    }

    private async Task DeleteAllLinesAsync(MarkScriptDataAsTransferredToServer message)
    {
        if (message.UntilLineNumber != null && !message.FileName.IsNullOrWhiteSpace())
        {
            var deleted =
                _dataRepository.DeleteFewOutputDataUntil(message.ScriptExecutionId, message.FileName,
                    message.UntilLineNumber.Value);
            if (deleted > 0)
            {
                TellAsync(message).DoNotWait(_logger, "Requeue delete data until");
                return;
            }
        }
        else
        {
            // Repeats through requeueing until a call deletes nothing, then falls through to the
            // removal below.
            var deleted = _dataRepository.DeleteFewOutputData(message.ScriptExecutionId, message.FileName);
            if (deleted > 0)
            {
                TellAsync(message).DoNotWait(_logger, "Requeue delete data");
                return;
            }
        }

        // With no file name, the actor is stopped first and then the script and all its data are
        // deleted. With a file name, only that export is removed, and the actor stops if it was
        // the last one.
        if (string.IsNullOrWhiteSpace(message.FileName))
        {
            await KillScriptActorAsync("removing script actor due to mark as transferred without a specific file")
                .ConfigureAwait(false);
            _dataRepository.DeleteScriptWithData(message.ScriptExecutionId);
        }
        else
        {
            if (_state.Exports.ContainsKey(message.FileName))
            {
                _state.Exports.Remove(message.FileName);
            }

            _dataRepository.DeleteOutputWithData(message.ScriptExecutionId, message.FileName);
            if (!_state.Exports.Any())
            {
                await KillScriptActorAsync("removing script actor due to no more exports").ConfigureAwait(false);
            }
        }
    }

    protected virtual async Task KillScriptActorAsync(string reason)
    {
        // The actor is disposed before the parent is told it stopped, passing the reason along.
        Dispose();
        await _parent.OnStopped(this, reason).ConfigureAwait(false);
    }

    /// <summary>
    /// Meets IScriptExecutionSpecificMessage by taking the id from the subscription's request.
    /// </summary>
    public record Subscribe(StreamDataSubscription Subscription) : IScriptExecutionSpecificMessage
    {
        public ScriptExecutionId ScriptExecutionId => Subscription.Request.ScriptExecutionId;
    };

    protected virtual async Task HandleStartStreamAsync(Subscribe message)
    {
        LogIt(message.Subscription.Request.FileName, "Subscribe");
        _logger.LogInformation("Start Stream for {ScriptExecutionId}/{FileName}:{Position}",
            message.Subscription.Request.ScriptExecutionId,
            message.Subscription.Request.FileName, message.Subscription.Position);
        // A canceled subscription is refused with an exception, which OnException logs, and it is
        // never added to _connections.
        if (message.Subscription.Canceled)
        {
            throw new Exception("Denying start stream due to lost connection");
        }

        _connections.Add(message.Subscription);
        // Catch-up starts as a queued message, so the first page is read in a later turn.
        await TellAsync(new ContinueStreamData(message.Subscription)).ConfigureAwait(false);
    }

    public record Unsubscribe(StreamDataSubscription Subscription) : IScriptExecutionSpecificMessage
    {
        public ScriptExecutionId ScriptExecutionId => Subscription.Request.ScriptExecutionId;
    };

    private Task HandleEndStreamAsync(Unsubscribe message)
    {
        LogIt(message.Subscription.Request.FileName, "Unsubscribe");
        // Removing a subscription that is not in the list does nothing.
        _connections.Remove(message.Subscription);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Yields subscriptions that are neither live nor canceled, lazily over the current list; null
    /// entries are skipped.
    /// </summary>
    public IEnumerable<StreamDataSubscription> GetNextNotLiveButActiveSubscriptions()
    {
        foreach (var connection in _connections)
        {
            if (connection != null && connection is { IsLive: false, Canceled: false })
            {
                yield return connection;
            }
        }
    }

    private record ContinueStreamData(StreamDataSubscription Subscription);

    private async Task HandleContinueStreamAsync(ContinueStreamData message)
    {
        LogIt(message.Subscription.Request.FileName, "ContinueStreamData");
        var subscription = message.Subscription;
        // A canceled subscription is not requeued, but it stays in _connections.
        if (subscription.Canceled)
        {
            _logger.LogWarning("Cancel continue stream due to canceled stream");
            // Do not add to queue
            return;
        }

        // The export may have been deleted after transfer. The stream then stops without being
        // requeued, the subscription is removed and end of file is sent to the subscriber.
        if (!_state.Exports.ContainsKey(subscription.Request.FileName))
        {
            _logger.LogError(
                "File {FileName} for script {ScriptExecutionId} does not exist anymore, cannot continue stream. Sending end of data. Stopping stream.",
                subscription.Request.FileName, subscription.Request.ScriptExecutionId);
            _connections.Remove(subscription);
            await subscription.SendEndOfFileAsync(ScriptExecutionId, subscription.Request.FileName).ConfigureAwait(false);
            return;
        }

        var export = _state.Exports[subscription.Request.FileName];
        // Reads up to 5000 stored values starting at Position, which is cast to int. Each sent
        // line increments Position. Example: from 0, a full page leaves Position at 5000 and
        // requeues; a next page of 1200 leaves it at 6200 and goes live.
        var lines = _dataRepository.GetFileValues(export.Header, (int)subscription.Position, 5000).ToList();
        const int take = 5000;
        foreach (var line in lines.Take(take))
        {
            await subscription.SendAsync(new NewExportDataDto(
                subscription.Request.ScriptExecutionId, subscription.Request.FileName, subscription.Position++,
                line, true)).ConfigureAwait(false);
        }

        int batch = lines.Count;
        // A page shorter than 5000 means every stored line has been sent.
        if (batch < take) // reached the end
        {
            await SetAndSendIsLiveAsync(subscription).ConfigureAwait(false);

            // If the script has already ended, end of data is queued for this file and reaches the
            // subscription, which is now live.
            if (_state.EndedOn.HasValue)
            {
                await TellAsync(new SendEndOfDataIfLive(subscription.Request.FileName)).ConfigureAwait(false);
            }
        }

        // A subscription that is not yet live is requeued without awaiting, so other messages can
        // run between pages.
        if (!subscription.IsLive)
        {
            TellAsync(message).DoNotWait(_logger, "enqueue continue stream");
        }
    }

    private async Task SetAndSendIsLiveAsync(StreamDataSubscription subscription)
    {
        LogIt(subscription.Request.FileName, "SetAndSendIsLiveAsync");
        await subscription.SendNowLiveAsync(
            subscription.Request.ScriptExecutionId, subscription.Request.FileName)
            .ConfigureAwait(false);
        // IsLive is set only after the now-live notice has been sent.
        subscription.IsLive = true;
    }

    protected virtual async Task HandleServerConnectedAsync(ServerConnected arg)
    {
        // A newly connected server gets the current state at once and is then kept for later
        // broadcasts.
        await arg.DeviceObserver.SendToClientAsync(_state.ToDto()).ConfigureAwait(false);
        _servers[arg.NetworkConnectionId] = arg;
    }

    protected virtual Task HandleServerDisconnectedAsync(ServerDisconnected arg)
    {
        // An unknown connection id is ignored.
        if (_servers.ContainsKey(arg.NetworkConnectionId))
        {
            _servers.Remove(arg.NetworkConnectionId);
        }

        return Task.CompletedTask;
    }

    protected virtual Task HandleServerDecoupledAsync(ServerDecoupled arg)
    {
        return Task.CompletedTask;
    }

    protected override void OnException(object message, Exception exception)
    {
        // The failing message is logged after its text is cut by SubstringToMax to 40 characters.
        _logger.LogError(exception, "Failed Handling {@Message}", message?.ToString()?.SubstringToMax(40));
        // Don't rethrow, otherwise the whole actor and script execution is stuck
    }

    private async Task SendToServersAsync<T>(T dto) where T : IDto
    {
        // Servers are sent to one after another, and each send is awaited before the next.
        foreach (var value in _servers.Values)
        {
            await value.DeviceObserver.SendToClientAsync(dto).ConfigureAwait(false);
        }
    }

    private void LogIt(string fileName, string action)
    {
    }
    
    private void LogIt(string action)
    {
    }
}
