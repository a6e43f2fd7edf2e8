// Stand-in for Appccelerate.StateMachine (not served): hooks a machine calls while it works. The
// base class does nothing, so an extension overrides only the hooks it needs.
namespace Appccelerate.StateMachine.AsyncMachine;

/// <summary>
/// Declares the nine hooks an extension can implement. FiringEvent and the three exception hooks
/// take their values by ref, so an implementation may assign new ones. AsyncExtensionBase answers
/// every hook with an already completed task.
/// </summary>
public interface IExtension<TState, TEvent>
{
    Task FiringEvent(IStateMachineInformation<TState, TEvent> stateMachine, ref TEvent eventId, ref object? eventArgument);

    Task ExecutingTransition(IStateMachineInformation<TState, TEvent> stateMachine, ITransitionDefinition<TState, TEvent> transitionDefinition, ITransitionContext<TState, TEvent> transitionContext);

    Task ExecutedTransition(IStateMachineInformation<TState, TEvent> stateMachine, ITransitionDefinition<TState, TEvent> transitionDefinition, ITransitionContext<TState, TEvent> transitionContext);

    Task SkippedTransition(IStateMachineInformation<TState, TEvent> stateMachineInformation, ITransitionDefinition<TState, TEvent> transitionDefinition, ITransitionContext<TState, TEvent> context);

    Task EnteringState(IStateMachineInformation<TState, TEvent> stateMachine, IStateDefinition<TState, TEvent> state, ITransitionContext<TState, TEvent> context);

    Task SwitchedState(IStateMachineInformation<TState, TEvent> stateMachine, IStateDefinition<TState, TEvent>? oldState, IStateDefinition<TState, TEvent> newState);

    Task HandlingGuardException(IStateMachineInformation<TState, TEvent> stateMachine, ITransitionDefinition<TState, TEvent> transitionDefinition, ITransitionContext<TState, TEvent> transitionContext, ref Exception exception);

    Task HandlingEntryActionException(IStateMachineInformation<TState, TEvent> stateMachine, IStateDefinition<TState, TEvent> stateDefinition, ITransitionContext<TState, TEvent> context, ref Exception exception);

    Task HandlingExitActionException(IStateMachineInformation<TState, TEvent> stateMachine, IStateDefinition<TState, TEvent> stateDefinition, ITransitionContext<TState, TEvent> context, ref Exception exception);
}

public abstract class AsyncExtensionBase<TState, TEvent> : IExtension<TState, TEvent>
{
    public virtual Task FiringEvent(IStateMachineInformation<TState, TEvent> stateMachine, ref TEvent eventId, ref object? eventArgument) => Task.CompletedTask;

    public virtual Task ExecutingTransition(IStateMachineInformation<TState, TEvent> stateMachine, ITransitionDefinition<TState, TEvent> transitionDefinition, ITransitionContext<TState, TEvent> transitionContext) => Task.CompletedTask;

    public virtual Task ExecutedTransition(IStateMachineInformation<TState, TEvent> stateMachine, ITransitionDefinition<TState, TEvent> transitionDefinition, ITransitionContext<TState, TEvent> transitionContext) => Task.CompletedTask;

    public virtual Task SkippedTransition(IStateMachineInformation<TState, TEvent> stateMachineInformation, ITransitionDefinition<TState, TEvent> transitionDefinition, ITransitionContext<TState, TEvent> context) => Task.CompletedTask;

    public virtual Task EnteringState(IStateMachineInformation<TState, TEvent> stateMachine, IStateDefinition<TState, TEvent> state, ITransitionContext<TState, TEvent> context) => Task.CompletedTask;

    public virtual Task SwitchedState(IStateMachineInformation<TState, TEvent> stateMachine, IStateDefinition<TState, TEvent>? oldState, IStateDefinition<TState, TEvent> newState) => Task.CompletedTask;

    public virtual Task HandlingGuardException(IStateMachineInformation<TState, TEvent> stateMachine, ITransitionDefinition<TState, TEvent> transitionDefinition, ITransitionContext<TState, TEvent> transitionContext, ref Exception exception) => Task.CompletedTask;

    public virtual Task HandlingEntryActionException(IStateMachineInformation<TState, TEvent> stateMachine, IStateDefinition<TState, TEvent> stateDefinition, ITransitionContext<TState, TEvent> context, ref Exception exception) => Task.CompletedTask;

    public virtual Task HandlingExitActionException(IStateMachineInformation<TState, TEvent> stateMachine, IStateDefinition<TState, TEvent> stateDefinition, ITransitionContext<TState, TEvent> context, ref Exception exception) => Task.CompletedTask;
}
