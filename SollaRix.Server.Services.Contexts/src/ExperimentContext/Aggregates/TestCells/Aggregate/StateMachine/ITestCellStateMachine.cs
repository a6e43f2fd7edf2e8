/*
 * Contract for a test cell's state machine. Callers fire transitions through SetTransition and
 * read the current state plus two earlier states. The allowed transitions are exposed as
 * AcceptableTransition. State is moved in and out of storage through Appccelerate's loader and
 * saver, typed by TestCellState and TestCellStateTransition.
 */
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Machine;
using Appccelerate.StateMachine.Persistence;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.StateMachine;

public interface ITestCellStateMachine
{
    TestCellStateEnum State { get; }
    TestCellStateEnum PreviousState { get; }
    TestCellStateEnum PrePreviousState { get; }
    AcceptableTestCellTransitionsEnum AcceptableTransition { get; }
    bool SetTransition(TestCellTransitionEnum transition);
    void LoadState(IStateMachineLoader<TestCellState, TestCellStateTransition> loader);
    void SaveState(IStateMachineSaver<TestCellState, TestCellStateTransition> saver);
    void SetLogger(ILogger logger);
}
