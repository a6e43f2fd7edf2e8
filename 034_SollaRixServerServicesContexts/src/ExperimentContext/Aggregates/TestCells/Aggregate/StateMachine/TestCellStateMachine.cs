using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Machine;
using Appccelerate.StateMachine.Machine.Events;
using Appccelerate.StateMachine.Machine.States;
using Appccelerate.StateMachine.Persistence;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using Microsoft.Extensions.Logging;
using static SollaRix.Server.Contract.Notification.SignalR.TestCells.TestCellStateEnum;
using static SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.StateMachine.TestCellTransitionEnum;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.StateMachine;

/// <summary>
/// Wraps a passive state machine for one test cell and exposes its current state, the two states
/// before it, and the actions that state allows.
/// </summary>
public class TestCellStateMachine : ITestCellStateMachine
{
    /// <summary>
    /// The machine is built and started here, so a new instance always begins in UA.
    /// </summary>
    public TestCellStateMachine(ILogger logger = null)
    {
        _logger = logger;
        InitStateMachine();
    }

    public TestCellStateEnum State { get; private set; }

    public TestCellStateEnum PreviousState { get; private set; }

    public TestCellStateEnum PrePreviousState { get; private set; }


    /// <summary>
    /// Flags value recomputed after every completed transition and on load; callers read it to see
    /// which actions the current state allows.
    /// </summary>
    public AcceptableTestCellTransitionsEnum AcceptableTransition { get; private set; }


    /// <summary>
    /// Returns true only when the fired transition completed; Unknown is rejected without reaching
    /// the machine.
    /// </summary>
    public bool SetTransition(TestCellTransitionEnum transition)
    {
        if (transition == TestCellTransitionEnum.Unknown) return false;

        _stateMachine.Fire(new TestCellStateTransition(transition));
        // Set synchronously by the transition event handlers, since a passive machine runs the
        // transition inside Fire.
        return _lastTransitionSuccessful;
    }


    /// <summary>
    /// Rebuilds the whole machine from the loader, so event handlers and the definition are
    /// attached again and the previous history is dropped.
    /// </summary>
    public void LoadState(IStateMachineLoader<TestCellState, TestCellStateTransition> loader)
    {
        InitStateMachine(loader);
    }

    public void SaveState(IStateMachineSaver<TestCellState, TestCellStateTransition> saver)
    {
        _stateMachine.Save(saver);
    }

    public void SetLogger(ILogger logger)
    {
        _logger = logger;
    }

    private void InitStateMachine(IStateMachineLoader<TestCellState, TestCellStateTransition> loader = null)
    {
        var builder = new StateMachineDefinitionBuilder<TestCellState, TestCellStateTransition>();

        // N is the root; deep history lets re-entry restore the last nested substate, including U
        // or SE inside S.
        builder.DefineHierarchyOn(new TestCellState(N))
            .WithHistoryType(HistoryType.Deep)
            .WithInitialSubState(new TestCellState(UA))
            .WithSubState(new TestCellState(A))
            .WithSubState(new TestCellState(S))
            .WithSubState(new TestCellState(R))
            .WithSubState(new TestCellState(P));

        // S groups U and SE so that Assign, defined once on S, applies to both.
        builder.DefineHierarchyOn(new TestCellState(S))
            .WithHistoryType(HistoryType.Deep)
            .WithInitialSubState(new TestCellState(U))
            .WithSubState(new TestCellState(SE));

        // Insert is handled on the root with no target, so it is accepted in every state without
        // changing it.
        builder.In(new TestCellState(N))
            .On(new TestCellStateTransition(Insert));

        builder.In(new TestCellState(S))
            .On(new TestCellStateTransition(Assign))
            .Goto(new TestCellState(R));

        builder.In(new TestCellState(UA))
            .On(new TestCellStateTransition(Assemble))
            .Goto(new TestCellState(U))
            .On(new TestCellStateTransition(Disassemble))
            .Goto(new TestCellState(A))
            .On(new TestCellStateTransition(Assign))
            .Goto(new TestCellState(R));

        // Transitions with no Goto are internal: they count as completed but leave the state as it
        // is.
        builder.In(new TestCellState(A))
            .On(new TestCellStateTransition(Assemble))
            .Goto(new TestCellState(U))
            .On(new TestCellStateTransition(ChangeTestCellTag))
            .On(new TestCellStateTransition(ChangeTestCellType))
            .On(new TestCellStateTransition(AddTestCellToCellGroup))
            .On(new TestCellStateTransition(AddTestCellAsAvailable))
            .On(new TestCellStateTransition(RemoveTestCellAsAvailable));

        builder.In(new TestCellState(U))
            .On(new TestCellStateTransition(Disassemble))
            .Goto(new TestCellState(A))
            .On(new TestCellStateTransition(RemoveTestCellFromCellGroup))
            .On(new TestCellStateTransition(ChangeElectrodeWeight));

        builder.In(new TestCellState(SE))
            .On(new TestCellStateTransition(Disassemble))
            .Goto(new TestCellState(A))
            .On(new TestCellStateTransition(RemoveTestCellFromCellGroup))
            .On(new TestCellStateTransition(AddTestCellToCellGroup))
            .On(new TestCellStateTransition(AddTestCellAsAvailable))
            .On(new TestCellStateTransition(RemoveTestCellAsAvailable));

        builder.In(new TestCellState(R))
            .On(new TestCellStateTransition(Assemble))
            .Goto(new TestCellState(S))
            .On(new TestCellStateTransition(Run))
            .Goto(new TestCellState(P))
            .On(new TestCellStateTransition(Disassemble))
            .Goto(new TestCellState(A))
            .On(new TestCellStateTransition(ChangeElectrodeWeight));

        builder.In(new TestCellState(P))
            .On(new TestCellStateTransition(StopCell))
            .Goto(new TestCellState(SE));

        // Seeds the flags and state history before a loader may overwrite them, so an unloaded
        // machine reports UA.
        SetAcceptableTransitions(UA);

        State = UA;
        PreviousState = UA;
        PrePreviousState = UA;

        // Must be declared before Build, otherwise the machine has no start state.
        builder.WithInitialState(new TestCellState(UA));
        _stateMachine = builder.Build().CreatePassiveStateMachine("TestCellStateMachine");
        _stateMachine.TransitionDeclined += OnTransitionDeclined;
        _stateMachine.TransitionExceptionThrown += OnTransitionExceptionThrown;
        _stateMachine.TransitionCompleted += OnTransitionCompleted;

        if (loader != null)
        {
            _stateMachine.Load(loader);
            // The cast assumes the concrete loader type; any other loader implementation throws
            // InvalidCastException here.
            var initState = ((StateMachineLoader<TestCellState, TestCellStateTransition>)loader).InitializableState;
            _logger?.LogTrace("{This}: loaded state: {@State}", nameof(TestCellStateMachine), initState.CurrentState);
            State = initState.CurrentState;
            // PreviousState and PrePreviousState stay at UA after a load, because only the current
            // state is restored.
            SetAcceptableTransitions(State);
        }

        // Start comes after Load, because the machine must not be started when the saved state is
        // applied.
        _stateMachine.Start();
    }


    private void OnTransitionCompleted(object sender, TransitionCompletedEventArgs<TestCellState, TestCellStateTransition> e)
    {
        _lastTransitionSuccessful = true;

        // Shift order matters: PrePreviousState must take the old PreviousState before
        // PreviousState is overwritten.
        PrePreviousState = PreviousState;
        PreviousState = e.StateId.CurrentState;
        State = e.NewStateId.CurrentState;
        SetAcceptableTransitions(State);

        _logger?.LogDebug("{This}: Transition completed: previousState: {@PrevState}, state: {@State}, transition: {@Transition}",
                nameof(TestCellStateMachine), PreviousState, e.StateId.CurrentState, e.EventId.Transition);
    }

    /// <summary>
    /// Clears the success flag so SetTransition reports false for a transition the current state
    /// does not define.
    /// </summary>
    private void OnTransitionDeclined(object sender, TransitionEventArgs<TestCellState, TestCellStateTransition> e)
    {
        _lastTransitionSuccessful = false;

        _logger?.LogError("{This}: Transition failed: previousState: {@PrevState}, state: {@State}, transition: {@Transition}",
                nameof(TestCellStateMachine), PreviousState, e.StateId.CurrentState, e.EventId.Transition);
    }

    /// <summary>
    /// The success flag is left unchanged here, so SetTransition returns the result of the previous
    /// transition.
    /// </summary>
    private void OnTransitionExceptionThrown(object sender, TransitionExceptionEventArgs<TestCellState, TestCellStateTransition> e)
    {
        _logger?.LogError(e.Exception, "{This}: Exception thrown: previousState: {@PrevState}, state: {@State}, transition: {@Transition}",
                nameof(TestCellStateMachine), PreviousState, e.StateId.CurrentState, e.EventId.Transition);
    }


    /// <summary>
    /// Maps each leaf state to its allowed action flags; for example, P allows only
    /// TestCellInformation and StopRunning.
    /// </summary>
    private void SetAcceptableTransitions(TestCellStateEnum state)
    {
        switch (state)
        {
            case A:
                AcceptableTransition = AcceptableTestCellTransitionsEnum.ToAssemble |
                                       AcceptableTestCellTransitionsEnum.TestCellInformation |
                                       AcceptableTestCellTransitionsEnum.TestCellTag |
                                       AcceptableTestCellTransitionsEnum.TestCellType |
                                       AcceptableTestCellTransitionsEnum.AssignToGroup |
                                       AcceptableTestCellTransitionsEnum.ToAvailable |
                                       AcceptableTestCellTransitionsEnum.RemoveFromAvailable;
                break;
            case U:
                AcceptableTransition = AcceptableTestCellTransitionsEnum.ToDisassemble |
                                       AcceptableTestCellTransitionsEnum.Assign |
                                       AcceptableTestCellTransitionsEnum.ElectrodeWeight |
                                       AcceptableTestCellTransitionsEnum.RemoveFromGroup;
                break;
            case SE:
                AcceptableTransition = AcceptableTestCellTransitionsEnum.ToDisassemble |
                                       AcceptableTestCellTransitionsEnum.Assign |
                                       AcceptableTestCellTransitionsEnum.AssignToGroup |
                                       AcceptableTestCellTransitionsEnum.RemoveFromGroup |
                                       AcceptableTestCellTransitionsEnum.ToAvailable |
                                       AcceptableTestCellTransitionsEnum.RemoveFromAvailable;
                break;
            case R:
                AcceptableTransition = AcceptableTestCellTransitionsEnum.ToDisassemble |
                                       AcceptableTestCellTransitionsEnum.ToAssemble |
                                       AcceptableTestCellTransitionsEnum.GoingToRun |
                                       AcceptableTestCellTransitionsEnum.ElectrodeWeight |
                                       AcceptableTestCellTransitionsEnum.TestCellConfigurations;
                break;
            case P:
                AcceptableTransition = AcceptableTestCellTransitionsEnum.TestCellInformation |
                                       AcceptableTestCellTransitionsEnum.StopRunning;
                break;
            case UA:
                AcceptableTransition = AcceptableTestCellTransitionsEnum.ToDisassemble |
                                       AcceptableTestCellTransitionsEnum.ToAssemble |
                                       AcceptableTestCellTransitionsEnum.Assign;
                break;
            // N is a container and never becomes the current state, so reaching it is treated as
            // out of range.
            case N:
            default:
                throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
    }


    private ILogger _logger;

    private bool _lastTransitionSuccessful;
    private PassiveStateMachine<TestCellState, TestCellStateTransition> _stateMachine;
}
