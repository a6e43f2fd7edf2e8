/*
 * Wraps a passive Appccelerate state machine that tracks a test cell's lifecycle and exposes the
 * current state, the two states before it, and a flag set of actions allowed in the current state.
 * InitStateMachine defines the state hierarchy and transitions, resets the tracked properties,
 * optionally loads saved state and then starts the machine. Both the constructor and LoadState go
 * through it, so loading replaces the whole machine. SetTransition fires an event and then reads a
 * success flag that the completed or declined handlers set during that call. Each completed
 * transition shifts the state history and recomputes the allowed-action flags.
 */
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Machine;
using Appccelerate.StateMachine.Machine.Events;
using Appccelerate.StateMachine.Machine.States;
using Appccelerate.StateMachine.Persistence;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using Microsoft.Extensions.Logging;
using static SollaRix.Server.Contract.Notification.SignalR.TestCells.TestCellStateEnum;
using static SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.TestCellTransitionEnum;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.StateMachine;

public class TestCellStateMachine : ITestCellStateMachine
{
    /// <summary>
    /// The machine is built and started here, so a new instance always begins in Unknown.
    /// </summary>
    public TestCellStateMachine(ILogger logger = null)
    {
        _logger = logger;
        InitStateMachine();
    }

    /// <summary>
    /// Current leaf state; it changes only in OnTransitionCompleted or after a load.
    /// </summary>
    public TestCellStateEnum State { get; private set; }

    /// <summary>
    /// Source state of the most recent completed transition; it stays Unknown until one completes,
    /// and again after a load.
    /// </summary>
    public TestCellStateEnum PreviousState { get; private set; }

    /// <summary>
    /// Source state of the completed transition before that one, shifted down from PreviousState on
    /// each completion.
    /// </summary>
    public TestCellStateEnum PrePreviousState { get; private set; }


    /// <summary>
    /// Recomputed from a switch whenever State changes, not read from the machine's definitions, so
    /// any change to the transitions must be mirrored in SetAcceptableTransitions.
    /// </summary>
    public AcceptableTestCellTransitionsEnum AcceptableTransition { get; private set; }


    /// <summary>
    /// Returns true only when the fired transition completed; NoTransition is rejected without reaching
    /// the machine.
    /// </summary>
    public bool SetTransition(TestCellTransitionEnum transition)
    {
        if (transition == TestCellTransitionEnum.NoTransition) return false;

        // A passive machine runs the event on the caller's thread inside Fire, so the completed or
        // declined handler has updated _lastTransitionSuccessful by the time it is read.
        _stateMachine.Fire(new TestCellStateTransition(transition));
        return _lastTransitionSuccessful;
    }


    /// <summary>
    /// Rather than loading into the running machine, this builds a fresh machine through
    /// InitStateMachine and loads into it before it is started.
    /// </summary>
    public void LoadState(IStateMachineLoader<TestCellState, TestCellStateTransition> loader)
    {
        InitStateMachine(loader);
    }

    /// <summary>
    /// Only the Appccelerate machine's state is written; the PreviousState, PrePreviousState and
    /// AcceptableTransition properties of this wrapper are not included.
    /// </summary>
    public void SaveState(IStateMachineSaver<TestCellState, TestCellStateTransition> saver)
    {
        _stateMachine.Save(saver);
    }

    /// <summary>
    /// Later log calls use this logger; a null logger silences them, because every call goes
    /// through the null-conditional operator.
    /// </summary>
    public void SetLogger(ILogger logger)
    {
        _logger = logger;
    }

    private void InitStateMachine(IStateMachineLoader<TestCellState, TestCellStateTransition> loader = null)
    {
        var builder = new StateMachineDefinitionBuilder<TestCellState, TestCellStateTransition>();

        // Inserting is the root; deep history lets re-entry restore the last nested substate, including Assembled
        // or AssembledAndReusable inside Assembling.
        builder.DefineHierarchyOn(new TestCellState(Inserting))
            .WithHistoryType(HistoryType.Deep)
            .WithInitialSubState(new TestCellState(Unknown))
            .WithSubState(new TestCellState(Disassembled))
            .WithSubState(new TestCellState(Assembling))
            .WithSubState(new TestCellState(Assigned))
            .WithSubState(new TestCellState(Running));

        // Assembling groups Assembled and AssembledAndReusable so that Assign, defined once on Assembling, applies to both.
        builder.DefineHierarchyOn(new TestCellState(Assembling))
            .WithHistoryType(HistoryType.Deep)
            .WithInitialSubState(new TestCellState(Assembled))
            .WithSubState(new TestCellState(AssembledAndReusable));

        // Insert has no Goto and sits on the root, so every substate that does not handle it
        // passes it up here, where it is accepted and the state stays unchanged.
        builder.In(new TestCellState(Inserting))
            .On(new TestCellStateTransition(Insert));

        builder.In(new TestCellState(Assembling))
            .On(new TestCellStateTransition(Assign))
            .Goto(new TestCellState(Assigned));

        // Unknown accepts only Assemble, Disassemble, Assign and the root's Insert; firing
        // anything else here is declined and SetTransition returns false.
        builder.In(new TestCellState(Unknown))
            .On(new TestCellStateTransition(Assemble))
            .Goto(new TestCellState(Assembled))
            .On(new TestCellStateTransition(Disassemble))
            .Goto(new TestCellState(Disassembled))
            .On(new TestCellStateTransition(Assign))
            .Goto(new TestCellState(Assigned));

        // The On clauses without a Goto are internal transitions: they are accepted, but the cell
        // stays Disassembled.
        builder.In(new TestCellState(Disassembled))
            .On(new TestCellStateTransition(Assemble))
            .Goto(new TestCellState(Assembled))
            .On(new TestCellStateTransition(ChangeTestCellTag))
            .On(new TestCellStateTransition(ChangeTestCellType))
            .On(new TestCellStateTransition(AddTestCellToCellGroup))
            .On(new TestCellStateTransition(AddTestCellAsAvailable))
            .On(new TestCellStateTransition(RemoveTestCellAsAvailable));

        // Assign is inherited from Assembling, while Assemble is defined neither here nor on a
        // parent, so firing it in Assembled is declined.
        builder.In(new TestCellState(Assembled))
            .On(new TestCellStateTransition(Disassemble))
            .Goto(new TestCellState(Disassembled))
            .On(new TestCellStateTransition(RemoveTestCellFromCellGroup))
            .On(new TestCellStateTransition(ChangeElectrodeWeight));

        builder.In(new TestCellState(AssembledAndReusable))
            .On(new TestCellStateTransition(Disassemble))
            .Goto(new TestCellState(Disassembled))
            .On(new TestCellStateTransition(RemoveTestCellFromCellGroup))
            .On(new TestCellStateTransition(AddTestCellToCellGroup))
            .On(new TestCellStateTransition(AddTestCellAsAvailable))
            .On(new TestCellStateTransition(RemoveTestCellAsAvailable));

        // Assemble targets the Assembling container, not a leaf, so deep history re-enters the
        // last leaf used inside it. For example, Running, then StopCell, then Assign, then
        // Assemble lands back in AssembledAndReusable, while a first entry lands in Assembled.
        builder.In(new TestCellState(Assigned))
            .On(new TestCellStateTransition(Assemble))
            .Goto(new TestCellState(Assembling))
            .On(new TestCellStateTransition(Run))
            .Goto(new TestCellState(Running))
            .On(new TestCellStateTransition(Disassemble))
            .Goto(new TestCellState(Disassembled))
            .On(new TestCellStateTransition(ChangeElectrodeWeight));

        // StopCell is the only transition that leaves Running, since Insert from the root keeps
        // the state, and a stopped cell comes back as AssembledAndReusable.
        builder.In(new TestCellState(Running))
            .On(new TestCellStateTransition(StopCell))
            .Goto(new TestCellState(AssembledAndReusable));

        // Seeds the flags and state history before a loader may overwrite them, so an unloaded
        // machine reports Unknown.
        SetAcceptableTransitions(Unknown);

        State = Unknown;
        PreviousState = Unknown;
        PrePreviousState = Unknown;

        // Unknown is the state the machine starts in unless a loader below replaces it before
        // Start.
        builder.WithInitialState(new TestCellState(Unknown));
        _stateMachine = builder.Build().CreatePassiveStateMachine("TestCellStateMachine");
        // The handlers are attached before Load and Start, so every transition fired afterwards
        // reaches them.
        _stateMachine.TransitionDeclined += OnTransitionDeclined;
        _stateMachine.TransitionExceptionThrown += OnTransitionExceptionThrown;
        _stateMachine.TransitionCompleted += OnTransitionCompleted;

        if (loader != null)
        {
            _stateMachine.Load(loader);
            // The cast requires the concrete StateMachineLoader type; any other
            // IStateMachineLoader implementation throws InvalidCastException at this point.
            var initState = ((StateMachineLoader<TestCellState, TestCellStateTransition>)loader).InitializableState;
            _logger?.LogTrace("{This}: loaded state: {@State}", nameof(TestCellStateMachine), initState.CurrentState);
            State = initState.CurrentState;
            // PreviousState and PrePreviousState stay at Unknown after a load, because only the current
            // state is restored.
            SetAcceptableTransitions(State);
        }

        // Start comes last, so the machine begins from the loaded state when a loader was given.
        _stateMachine.Start();
    }


    private void OnTransitionCompleted(object sender, TransitionCompletedEventArgs<TestCellState, TestCellStateTransition> e)
    {
        // SetTransition reads this flag right after Fire returns, so it must be set before the
        // handler does anything else.
        _lastTransitionSuccessful = true;

        // History shifts one step. For example, Run from Assigned sets PrePreviousState to the old
        // PreviousState, PreviousState to Assigned and State to Running.
        PrePreviousState = PreviousState;
        PreviousState = e.StateId.CurrentState;
        State = e.NewStateId.CurrentState;
        // The switch has cases only for leaf states, so a container value such as Assembling in
        // State would throw ArgumentOutOfRangeException here.
        SetAcceptableTransitions(State);

        _logger?.LogDebug("{This}: Transition completed: previousState: {@PrevState}, state: {@State}, transition: {@Transition}",
                nameof(TestCellStateMachine), PreviousState, e.StateId.CurrentState, e.EventId.Transition);
    }

    private void OnTransitionDeclined(object sender, TransitionEventArgs<TestCellState, TestCellStateTransition> e)
    {
        // A declined transition leaves State, the history and the allowed-action flags exactly as
        // they were.
        _lastTransitionSuccessful = false;

        _logger?.LogError("{This}: Transition failed: previousState: {@PrevState}, state: {@State}, transition: {@Transition}",
                nameof(TestCellStateMachine), PreviousState, e.StateId.CurrentState, e.EventId.Transition);
    }

    private void OnTransitionExceptionThrown(object sender, TransitionExceptionEventArgs<TestCellState, TestCellStateTransition> e)
    {
        // This handler only logs; it touches neither the success flag nor any of the state
        // properties.
        _logger?.LogError(e.Exception, "{This}: Exception thrown: previousState: {@PrevState}, state: {@State}, transition: {@Transition}",
                nameof(TestCellStateMachine), PreviousState, e.StateId.CurrentState, e.EventId.Transition);
    }


    /// <summary>
    /// Maps each leaf state to its allowed action flags; for example, Running allows only
    /// Insert and StopCell.
    /// </summary>
    private void SetAcceptableTransitions(TestCellStateEnum state)
    {
        switch (state)
        {
            case Disassembled:
                AcceptableTransition = AcceptableTestCellTransitionsEnum.Assemble |
                                       AcceptableTestCellTransitionsEnum.Insert |
                                       AcceptableTestCellTransitionsEnum.ChangeTestCellTag |
                                       AcceptableTestCellTransitionsEnum.ChangeTestCellType |
                                       AcceptableTestCellTransitionsEnum.AddTestCellToCellGroup |
                                       AcceptableTestCellTransitionsEnum.AddTestCellAsAvailable |
                                       AcceptableTestCellTransitionsEnum.RemoveTestCellAsAvailable;
                break;
            // Assign is listed for the Assembled states because the machine inherits it from their
            // Assembling parent.
            case Assembled:
                AcceptableTransition = AcceptableTestCellTransitionsEnum.Disassemble |
                                       AcceptableTestCellTransitionsEnum.Assign |
                                       AcceptableTestCellTransitionsEnum.ChangeElectrodeWeight |
                                       AcceptableTestCellTransitionsEnum.RemoveTestCellFromCellGroup;
                break;
            case AssembledAndReusable:
                AcceptableTransition = AcceptableTestCellTransitionsEnum.Disassemble |
                                       AcceptableTestCellTransitionsEnum.Assign |
                                       AcceptableTestCellTransitionsEnum.AddTestCellToCellGroup |
                                       AcceptableTestCellTransitionsEnum.RemoveTestCellFromCellGroup |
                                       AcceptableTestCellTransitionsEnum.AddTestCellAsAvailable |
                                       AcceptableTestCellTransitionsEnum.RemoveTestCellAsAvailable;
                break;
            case Assigned:
                AcceptableTransition = AcceptableTestCellTransitionsEnum.Disassemble |
                                       AcceptableTestCellTransitionsEnum.Assemble |
                                       AcceptableTestCellTransitionsEnum.Run |
                                       AcceptableTestCellTransitionsEnum.ChangeElectrodeWeight |
                                       AcceptableTestCellTransitionsEnum.RemoveAssignment;
                break;
            case Running:
                AcceptableTransition = AcceptableTestCellTransitionsEnum.Insert |
                                       AcceptableTestCellTransitionsEnum.StopCell;
                break;
            case Unknown:
                AcceptableTransition = AcceptableTestCellTransitionsEnum.Disassemble |
                                       AcceptableTestCellTransitionsEnum.Assemble |
                                       AcceptableTestCellTransitionsEnum.Assign;
                break;
            // Inserting is a container and never becomes the current state, so reaching it is treated as
            // out of range.
            case Inserting:
            default:
                throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
    }


    /// <summary>
    /// Optional; when it is null, all logging in this class is skipped.
    /// </summary>
    private ILogger _logger;

    /// <summary>
    /// Written by the completed and declined handlers during Fire and read by SetTransition right
    /// after.
    /// </summary>
    private bool _lastTransitionSuccessful;
    /// <summary>
    /// Replaced on each InitStateMachine call, so after LoadState the earlier instance and its
    /// handler subscriptions are no longer used.
    /// </summary>
    private PassiveStateMachine<TestCellState, TestCellStateTransition> _stateMachine;
}
