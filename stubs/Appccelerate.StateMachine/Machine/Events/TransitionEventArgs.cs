// Stand-in for Appccelerate.StateMachine (not served): arguments of the events a machine raises.
namespace Appccelerate.StateMachine.Machine.Events;

public class TransitionEventArgs<TState, TEvent> : EventArgs
{
    public TransitionEventArgs(TState stateId, TEvent eventId, object? eventArgument)
    {
        StateId = stateId;
        EventId = eventId;
        EventArgument = eventArgument;
    }

    public TState StateId { get; }

    public TEvent EventId { get; }

    public object? EventArgument { get; }
}

public class TransitionCompletedEventArgs<TState, TEvent> : TransitionEventArgs<TState, TEvent>
{
    public TransitionCompletedEventArgs(TState newStateId, TState stateId, TEvent eventId, object? eventArgument)
        : base(stateId, eventId, eventArgument)
    {
        NewStateId = newStateId;
    }

    public TState NewStateId { get; }
}

public class TransitionExceptionEventArgs<TState, TEvent> : TransitionEventArgs<TState, TEvent>
{
    public TransitionExceptionEventArgs(Exception exception, TState stateId, TEvent eventId, object? eventArgument)
        : base(stateId, eventId, eventArgument)
    {
        Exception = exception;
    }

    public Exception Exception { get; }
}
