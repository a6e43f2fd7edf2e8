using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.StateMachine;

/// <summary>
/// A state of the test cell machine; two instances are equal when they name the same state.
/// </summary>
public class TestCellState : IComparable, IEquatable<TestCellState>
{
    public TestCellState(TestCellStateEnum currentState)
    {
        CurrentState = currentState;
    }

    public TestCellStateEnum CurrentState { get; }

    public int CompareTo(object obj) => obj is TestCellState other ? CurrentState.CompareTo(other.CurrentState) : 1;

    public bool Equals(TestCellState other) => other is not null && CurrentState == other.CurrentState;

    public override bool Equals(object obj) => Equals(obj as TestCellState);

    public override int GetHashCode() => (int)CurrentState;

    public override string ToString() => CurrentState.ToString();
}
