// Stand-in for Appccelerate.StateMachine (not served): a machine that handles its events on the
// caller's thread. An event fired while one is being handled, for example from an action, is queued
// and handled right after it; events fired before Start wait for Start.
using Appccelerate.StateMachine.AsyncMachine;
using Appccelerate.StateMachine.AsyncMachine.Events;
using Appccelerate.StateMachine.Infrastructure;
using Appccelerate.StateMachine.Persistence;

namespace Appccelerate.StateMachine;

public class AsyncPassiveStateMachine<TState, TEvent>
    where TState : notnull
    where TEvent : notnull
{
    private bool _isExecuting;

    internal AsyncPassiveStateMachine(StateMachineEngine<TState, TEvent> engine)
    {
        Engine = engine;
        engine.HasExceptionListener = () => TransitionExceptionThrown is not null;
        engine.TransitionBegin += (state, eventId, argument) => TransitionBegin?.Invoke(this, new TransitionEventArgs<TState, TEvent>(state, eventId, argument));
        engine.TransitionDeclined += (state, eventId, argument) => TransitionDeclined?.Invoke(this, new TransitionEventArgs<TState, TEvent>(state, eventId, argument));
        engine.TransitionCompleted += (newState, state, eventId, argument) => TransitionCompleted?.Invoke(this, new TransitionCompletedEventArgs<TState, TEvent>(newState, state, eventId, argument));
        engine.TransitionExceptionThrown += (state, eventId, argument, exception) => TransitionExceptionThrown?.Invoke(this, new TransitionExceptionEventArgs<TState, TEvent>(exception, state, eventId, argument));
    }

    internal StateMachineEngine<TState, TEvent> Engine { get; }

    public event EventHandler<TransitionEventArgs<TState, TEvent>>? TransitionBegin;
    public event EventHandler<TransitionEventArgs<TState, TEvent>>? TransitionDeclined;
    public event EventHandler<TransitionCompletedEventArgs<TState, TEvent>>? TransitionCompleted;
    public event EventHandler<TransitionExceptionEventArgs<TState, TEvent>>? TransitionExceptionThrown;

    public string Name => Engine.Name;

    public bool IsRunning { get; private set; }

    public void AddExtension(IExtension<TState, TEvent> extension) => Engine.AddExtension(extension);

    public async Task Start()
    {
        IsRunning = true;
        await ExecuteAsync().ConfigureAwait(false);
    }

    public Task Stop()
    {
        IsRunning = false;
        return Task.CompletedTask;
    }

    public Task Fire(TEvent eventId) => Fire(eventId, null);

    public async Task Fire(TEvent eventId, object? eventArgument)
    {
        Engine.Enqueue(eventId, eventArgument);
        await ExecuteAsync().ConfigureAwait(false);
    }

    public async Task Save(IAsyncStateMachineSaver<TState, TEvent> saver)
    {
        await saver.SaveCurrentState(Engine.CurrentStateId).ConfigureAwait(false);
        await saver.SaveHistoryStates(Engine.HistoryStates).ConfigureAwait(false);
        await saver.SaveEvents(Engine.QueuedEvents).ConfigureAwait(false);
        // This stub always saves an empty list of priority events and offers no way to queue them,
        // whereas Appccelerate's passive machine saves the priority events it has queued.
        await saver.SavePriorityEvents([]).ConfigureAwait(false);
    }

    /// <summary>
    /// Only before Start: the loaded state becomes current without its entry actions running.
    /// </summary>
    public async Task Load(IAsyncStateMachineLoader<TState, TEvent> loader)
    {
        if (IsRunning)
        {
            throw new InvalidOperationException("A running state machine cannot be loaded.");
        }

        Engine.Load(
            await loader.LoadCurrentState().ConfigureAwait(false),
            await loader.LoadHistoryStates().ConfigureAwait(false),
            await loader.LoadEvents().ConfigureAwait(false),
            await loader.LoadPriorityEvents().ConfigureAwait(false));
    }

    private async Task ExecuteAsync()
    {
        if (_isExecuting || !IsRunning)
        {
            return;
        }

        _isExecuting = true;
        try
        {
            await Engine.EnterInitialStateAsync().ConfigureAwait(false);
            while (IsRunning && Engine.TryDequeue(out var information))
            {
                await Engine.HandleAsync(information).ConfigureAwait(false);
            }
        }
        finally
        {
            _isExecuting = false;
        }
    }
}
