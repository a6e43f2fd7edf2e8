// Stand-in for Appccelerate.StateMachine (not served): one state as the builder defined it.
using Appccelerate.StateMachine.Machine.States;

namespace Appccelerate.StateMachine.AsyncMachine.States;

public class StateDefinition<TState, TEvent> : IStateDefinition<TState, TEvent>
    where TEvent : notnull
{
    public StateDefinition(TState id)
    {
        Id = id;
    }

    public TState Id { get; }

    public StateDefinition<TState, TEvent>? Super { get; set; }

    public StateDefinition<TState, TEvent>? InitialSubState { get; set; }

    public HistoryType HistoryType { get; set; } = HistoryType.None;

    /// <summary>
    /// Transitions per event, tried in the order they were defined; the first whose guard passes is
    /// taken.
    /// </summary>
    public Dictionary<TEvent, List<Transitions.TransitionDefinition<TState, TEvent>>> Transitions { get; } = new();

    public List<Func<object?, Task>> EntryActions { get; } = [];

    public override string ToString() => Id?.ToString() ?? string.Empty;
}
