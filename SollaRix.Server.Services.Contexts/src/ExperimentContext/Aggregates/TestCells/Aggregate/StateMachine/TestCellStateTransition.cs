namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.StateMachine;

/// <summary>
/// A transition fired on the test cell machine; two instances are equal when they name the same transition.
/// </summary>
public class TestCellStateTransition : IComparable, IEquatable<TestCellStateTransition>
{
    public TestCellStateTransition(TestCellTransitionEnum transition)
    {
        Transition = transition;
    }

    public TestCellTransitionEnum Transition { get; }

    public int CompareTo(object obj) => obj is TestCellStateTransition other ? Transition.CompareTo(other.Transition) : 1;

    public bool Equals(TestCellStateTransition other) => other is not null && Transition == other.Transition;

    public override bool Equals(object obj) => Equals(obj as TestCellStateTransition);

    public override int GetHashCode() => (int)Transition;

    public override string ToString() => Transition.ToString();
}
