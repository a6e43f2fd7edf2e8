// Stand-in for Appccelerate.StateMachine (not served): a machine with its own worker that handles
// the queued events one after another. Fire only queues the event, so an extension or action may
// fire further events without waiting for them.
using Appccelerate.StateMachine.AsyncMachine;
using Appccelerate.StateMachine.AsyncMachine.Events;

namespace Appccelerate.StateMachine;

public class AsyncActiveStateMachine<TState, TEvent>
    where TState : notnull
    where TEvent : notnull
{
    private static readonly AsyncLocal<bool> OnWorker = new();
    private readonly SemaphoreSlim _signal = new(0);
    private CancellationTokenSource? _stop;
    private Task? _worker;

    internal AsyncActiveStateMachine(StateMachineEngine<TState, TEvent> engine)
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

    public bool IsRunning => _stop is { IsCancellationRequested: false };

    public void AddExtension(IExtension<TState, TEvent> extension) => Engine.AddExtension(extension);

    /// <summary>
    /// Starts the worker, which enters the initial state first and then handles the queued events.
    /// </summary>
    public Task Start()
    {
        if (IsRunning)
        {
            return Task.CompletedTask;
        }

        _stop = new CancellationTokenSource();
        var token = _stop.Token;
        _worker = Task.Run(() => RunAsync(token));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Stops after the event being handled; the events still queued stay queued.
    /// </summary>
    public async Task Stop()
    {
        _stop?.Cancel();
        if (_worker is not null && !OnWorker.Value)
        {
            await _worker.ConfigureAwait(false);
        }

        _worker = null;
    }

    public Task Fire(TEvent eventId) => Fire(eventId, null);

    public Task Fire(TEvent eventId, object? eventArgument)
    {
        Engine.Enqueue(eventId, eventArgument);
        _signal.Release();
        return Task.CompletedTask;
    }

    private async Task RunAsync(CancellationToken token)
    {
        OnWorker.Value = true;
        try
        {
            await Engine.EnterInitialStateAsync().ConfigureAwait(false);
        }
        catch (Exception)
        {
            // Without a TransitionExceptionThrown listener there is no caller to hand it to.
        }

        while (!token.IsCancellationRequested)
        {
            while (!token.IsCancellationRequested && Engine.TryDequeue(out var information))
            {
                try
                {
                    await Engine.HandleAsync(information).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // As above: reported through TransitionExceptionThrown when someone listens.
                }
            }

            try
            {
                await _signal.WaitAsync(token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
    }
}
