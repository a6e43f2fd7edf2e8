// Stand-in for Appccelerate.StateMachine (not served): the synchronous passive machine. Every call
// runs to its end before it returns, so a transition is complete when Fire returns.
using Appccelerate.StateMachine.Machine.Events;
using Appccelerate.StateMachine.Persistence;

namespace Appccelerate.StateMachine.Machine;

public class PassiveStateMachine<TState, TEvent>
    where TState : notnull
    where TEvent : notnull
{
    private readonly AsyncPassiveStateMachine<TState, TEvent> _machine;

    private PassiveStateMachine(AsyncPassiveStateMachine<TState, TEvent> machine)
    {
        _machine = machine;
        var engine = machine.Engine;
        engine.HasExceptionListener = () => TransitionExceptionThrown is not null;
        engine.TransitionBegin += (state, eventId, argument) => TransitionBegin?.Invoke(this, new TransitionEventArgs<TState, TEvent>(state, eventId, argument));
        engine.TransitionDeclined += (state, eventId, argument) => TransitionDeclined?.Invoke(this, new TransitionEventArgs<TState, TEvent>(state, eventId, argument));
        engine.TransitionCompleted += (newState, state, eventId, argument) => TransitionCompleted?.Invoke(this, new TransitionCompletedEventArgs<TState, TEvent>(newState, state, eventId, argument));
        engine.TransitionExceptionThrown += (state, eventId, argument, exception) => TransitionExceptionThrown?.Invoke(this, new TransitionExceptionEventArgs<TState, TEvent>(exception, state, eventId, argument));
    }

    /// <summary>
    /// The definition creates passive machines once; a synchronous caller takes them through this
    /// conversion.
    /// </summary>
    public static implicit operator PassiveStateMachine<TState, TEvent>(AsyncPassiveStateMachine<TState, TEvent> machine) => new(machine);

    public event EventHandler<TransitionEventArgs<TState, TEvent>>? TransitionBegin;
    public event EventHandler<TransitionEventArgs<TState, TEvent>>? TransitionDeclined;
    public event EventHandler<TransitionCompletedEventArgs<TState, TEvent>>? TransitionCompleted;
    public event EventHandler<TransitionExceptionEventArgs<TState, TEvent>>? TransitionExceptionThrown;

    public string Name => _machine.Name;

    public bool IsRunning => _machine.IsRunning;

    public void Start() => _machine.Start().GetAwaiter().GetResult();

    public void Stop() => _machine.Stop().GetAwaiter().GetResult();

    public void Fire(TEvent eventId) => _machine.Fire(eventId).GetAwaiter().GetResult();

    public void Fire(TEvent eventId, object? eventArgument) => _machine.Fire(eventId, eventArgument).GetAwaiter().GetResult();

    public void Save(IStateMachineSaver<TState, TEvent> saver)
    {
        var engine = _machine.Engine;
        saver.SaveCurrentState(engine.CurrentStateId);
        saver.SaveHistoryStates(engine.HistoryStates);
        saver.SaveEvents(engine.QueuedEvents);
    }

    public void Load(IStateMachineLoader<TState, TEvent> loader)
    {
        if (IsRunning)
        {
            throw new InvalidOperationException("A running state machine cannot be loaded.");
        }

        _machine.Engine.Load(loader.LoadCurrentState(), loader.LoadHistoryStates(), loader.LoadEvents(), []);
    }
}
