/*
 * Keeps a registry of script actors keyed by execution id and routes messages to one or all of
 * them. Public methods wrap each request in a message sent to this actor, and the handlers
 * registered in the constructor do the work on the registry and the remembered connections. On
 * startup a queued restore step cancels scripts still marked running and recreates one actor per
 * stored script. Remembered server connections are replayed to each newly created actor, and a
 * connecting client receives the current list of execution ids. Actors report stopping through
 * OnStopped, which removes and disposes them.
 */
using System.Collections.Concurrent;
using NorraVio.Core.Actors;
using NorraVio.Core.Message;
using NorraVio.Scripts.Commands;
using NorraVio.Scripts.Data;
using NorraVio.Scripts.Dtos;
using NorraVio.Scripts.Messages;
using NorraVio.Server.Messages;
using Microsoft.Extensions.Logging;

namespace NorraVio.Scripts;

public class ScriptActorManager : Actor, IScriptActorManager, IScriptActorParent
{
    private readonly Func<ScriptActorOptions, ScriptActor> _scriptActorFactory;
    private readonly ILogger<ScriptActorManager> _logger;
    private readonly IDataRepository _dataRepository;
    /// <summary>
    /// Live script actors by execution id; filled by CreateAsync and emptied by the stop handler.
    /// </summary>
    private readonly ConcurrentDictionary<ScriptExecutionId, ScriptActor> _actors = [];

    /// <summary>
    /// Connections seen so far, added on ServerConnected and removed by connection id on
    /// ServerDisconnected, so actors created later can be told about clients that are already
    /// connected.
    /// </summary>
    private readonly List<ServerConnected> _connects = [];

    public ScriptActorManager(ILogger<ScriptActorManager> logger, IDataRepository dataRepository, Func<ScriptActorOptions, ScriptActor> scriptActorFactory) : base(logger)
    {
        _logger = logger;
        _dataRepository = dataRepository;
        _scriptActorFactory = scriptActorFactory;
        RegisterQuery<GetOrCreateAsyncMessage, ScriptActor>(GetOrCreateHandlerAsync);
        Register<RestoreMessage>(RestoreHandlerAsync);
        Register<SendToScriptActor>(TellHandlerAsync);
        Register<OnStoppedMessage>(OnStoppedHandlerAsync);
        RegisterQuery<AskScriptActorMessage, object?>(m => AskScriptActorHandlerAsync(m.Message));

        // Restore is sent as a message after the handlers above are registered, so
        // RestoreHandlerAsync is registered when it is handled.
        Tell(new RestoreMessage());
    }

    protected async Task RestoreHandlerAsync(RestoreMessage c)
    {
        // Scripts left marked as running are cancelled, stamped with the current time, before
        // their actors are recreated.
        _dataRepository.CancelRunningScripts(DateTimeOffset.Now);
        var all = _dataRepository.GetAllScripts();
        foreach (var next in all)
        {
            // Actors are created one at a time, each with restore set to true in its options.
            await CreateAsync(next.Id, true).ConfigureAwait(false);
        }
    }

    public async Task<ScriptActor> GetOrCreateAsync(ScriptExecutionId scriptExecutionId)
    {
        var result = await AskAsync<GetOrCreateAsyncMessage, ScriptActor>(new GetOrCreateAsyncMessage(scriptExecutionId)).ConfigureAwait(false);
        // A null answer from the query becomes an exception, so callers never get null.
        return result ?? throw new Exception($"Could not create script actor for {scriptExecutionId}");
    }

    protected async Task<ScriptActor> GetOrCreateHandlerAsync(GetOrCreateAsyncMessage message)
    {
        if(_actors.TryGetValue(message.ScriptExecutionId, out var found))
        {
            return found;
        }

        // Unknown ids get a fresh actor with restore set to false.
        return await CreateAsync(message.ScriptExecutionId, false).ConfigureAwait(false);
    }

    private async Task<ScriptActor> CreateAsync(ScriptExecutionId scriptExecutionId, bool restore)
    {
        var newActor = _scriptActorFactory.Invoke(new ScriptActorOptions(
            scriptExecutionId,
            restore,
            this
        ));

        // Replays every remembered connection so the new actor knows about clients that connected
        // before it existed.
        foreach (var connectMessage in _connects)
        {
            await newActor.TellAsync(connectMessage).ConfigureAwait(false);
        }

        // The indexer assignment replaces any actor already stored under the same id.
        return _actors[scriptExecutionId] = newActor;
    }

    protected Task OnStoppedHandlerAsync(OnStoppedMessage message)
    {
        // Disposes only if the actor was still registered, so a repeated stop notice for the same
        // id does nothing.
        if (_actors.TryRemove(message.Actor.ScriptExecutionId, out _))
        {
            message.Actor.Dispose();
        }

        return Task.CompletedTask;
    }

    public async ValueTask OnStopped(ScriptActor actor, string reason)
    {
        await TellAsync(new OnStoppedMessage(actor, reason)).ConfigureAwait(false);
    }

    protected override void OnException(object message, Exception exception)
    {
        _logger.LogError(exception, "Error handling message {Message} in script actor manager", message);
    }

    public async ValueTask TellScriptActorsAsync(object message)
    {
        await TellAsync(new SendToScriptActor(message)).ConfigureAwait(false);
    }

    public async Task TellHandlerAsync(SendToScriptActor m)
    {
        // Connection bookkeeping runs before delivery, so a new connection is already remembered
        // when the overview is sent and when actors receive it.
        await RememberConnectionsAsync(m.Message).ConfigureAwait(false);
        await SendOverviewOnConnectionAsync(m.Message).ConfigureAwait(false);

        if (m.Message is IScriptExecutionSpecificMessage hasId)
        {
            if (_actors.TryGetValue(hasId.ScriptExecutionId, out var actor))
            {
                await actor.TellAsync(m.Message).ConfigureAwait(false);
            }
            else
            {
                // A message addressed to an unknown execution id is not dropped silently; it
                // throws.
                throw new Exception($"Script Execution with id {hasId.ScriptExecutionId} was not found for message {m.Message.GetType().Name}");
            }
        }
        else
        {
            // Broadcast to all scripts
            foreach (var actor in _actors.Values)
            {
                await actor.TellAsync(m.Message).ConfigureAwait(false);
            }
        }
    }

    private ValueTask RememberConnectionsAsync(object message)
    {
        if (message is ServerConnected connected)
        {
            _connects.Add(connected);
        }

        if (message is ServerDisconnected disconnected)
        {
            // Removes every remembered connection with the disconnected id, not just the first.
            _connects.RemoveAll(c => c.NetworkConnectionId == disconnected.NetworkConnectionId);
        }

        return ValueTask.CompletedTask;
    }

    private async ValueTask SendOverviewOnConnectionAsync(object message)
    {
        if (message is ServerConnected connected)
        {
            // The overview is a snapshot of the execution ids registered at this moment.
            await connected.DeviceObserver.SendToClientAsync(new ScriptExecutionsOverviewDto(
                [.. _actors.Keys]
            )).ConfigureAwait(false);
        }
    }

    public async Task<object?> AskScriptActorAsync(object message)
    {
        return await AskAsync(new AskScriptActorMessage(message)).ConfigureAwait(false);
    }

    public async Task<object?> AskScriptActorHandlerAsync(object message)
    {
        if (message is IScriptExecutionSpecificMessage hasId)
        {
            if (_actors.TryGetValue(hasId.ScriptExecutionId, out var actor))
            {
                return await actor.AskAsync(message).ConfigureAwait(false);
            }
            else
            {
                throw new Exception($"Script Execution with id {hasId.ScriptExecutionId} was not found");
            }
        }

        // Only id-addressed messages can be asked, because an ask must be answered by exactly one
        // actor.
        throw new Exception("Only IScriptExecutionSpecificMessage can be used to ask script actor");
    }

    public async Task<IList<ScriptExecutionOverviewDto>> GetStatusFromAllAsync()
    {
        var list = new List<ScriptExecutionOverviewDto>();

        // Copies the actors first so removals during the awaits below do not disturb the loop;
        // each actor is queried in turn, not in parallel.
        var actors = _actors.Values.ToArray();
        foreach (var actor in actors)
        {
            var dto = await actor.AskAsync<ControllerRequestScriptState, ScriptExecutionOverviewDto>(new ControllerRequestScriptState()).ConfigureAwait(false);
            list.Add(dto);
        }

        return list;
    }

    protected record RestoreMessage;

    public record GetOrCreateAsyncMessage(ScriptExecutionId ScriptExecutionId) : IControllerRequestFor<ScriptActor>
    {
        public string? NetworkConnectionId { get; set; }
    }

    protected record OnStoppedMessage(ScriptActor Actor, string Reason);

    public record SendToScriptActor(object Message);

    protected record AskScriptActorMessage(object Message) : IControllerRequestFor<object?>
    {
        public string? NetworkConnectionId { get; set; }
    }
}
