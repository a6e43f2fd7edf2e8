// Stand-in for Appccelerate.StateMachine (not served): one transition as the builder defined it, and
// what its actions and the extensions learn about the event being handled.
using Appccelerate.StateMachine.AsyncMachine.States;
using Appccelerate.StateMachine.Infrastructure;

namespace Appccelerate.StateMachine.AsyncMachine.Transitions;

public class TransitionDefinition<TState, TEvent> : ITransitionDefinition<TState, TEvent>
    where TEvent : notnull
{
    public TransitionDefinition(StateDefinition<TState, TEvent> source)
    {
        SourceState = source;
    }

    public StateDefinition<TState, TEvent> SourceState { get; }

    public StateDefinition<TState, TEvent>? TargetState { get; set; }

    public IStateDefinition<TState, TEvent> Source => SourceState;

    public IStateDefinition<TState, TEvent>? Target => TargetState;

    /// <summary>
    /// Null for a transition without guard, and for Otherwise.
    /// </summary>
    public Func<object?, Task<bool>>? Guard { get; set; }

    public List<Func<object?, Task>> Actions { get; } = [];
}

public class TransitionContext<TState, TEvent> : ITransitionContext<TState, TEvent>
{
    public TransitionContext(IStateDefinition<TState, TEvent>? stateDefinition, Missable<TEvent> eventId, object? eventArgument)
    {
        StateDefinition = stateDefinition;
        EventId = eventId;
        EventArgument = eventArgument;
    }

    public IStateDefinition<TState, TEvent>? StateDefinition { get; }

    public Missable<TEvent> EventId { get; }

    public object? EventArgument { get; }
}
