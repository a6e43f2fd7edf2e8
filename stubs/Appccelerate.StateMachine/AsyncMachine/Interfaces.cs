// Stand-in for Appccelerate.StateMachine (not served): what extensions see of a machine, its states
// and its transitions.
using Appccelerate.StateMachine.Infrastructure;

namespace Appccelerate.StateMachine.AsyncMachine;

public interface IStateMachineInformation<TState, TEvent>
{
    string Name { get; }

    IInitializable<TState> CurrentStateId { get; }
}

public interface IStateDefinition<TState, TEvent>
{
    TState Id { get; }
}

public interface ITransitionDefinition<TState, TEvent>
{
    IStateDefinition<TState, TEvent> Source { get; }

    /// <summary>
    /// Null for an internal transition, which runs its actions without leaving the state.
    /// </summary>
    IStateDefinition<TState, TEvent>? Target { get; }
}

public interface ITransitionContext<TState, TEvent>
{
    IStateDefinition<TState, TEvent>? StateDefinition { get; }

    Missable<TEvent> EventId { get; }

    object? EventArgument { get; }
}
