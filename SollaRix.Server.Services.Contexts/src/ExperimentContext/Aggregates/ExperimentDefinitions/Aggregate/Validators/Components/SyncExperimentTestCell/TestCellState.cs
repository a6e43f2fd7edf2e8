/*
 * Requires a test-cell state value on any command implementing ITestCellState, so that other
 * validators can include it.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell
{
    /// <summary>
    /// Unlike the sibling components, this one derives from CommandValidator&lt;T&gt; rather than
    /// ValidatorBase&lt;T&gt;, so it also runs whatever that base constructor sets up.
    /// </summary>
    public class TestCellState<T> : CommandValidator<T>
        where T : ITestCellState
    {
        public TestCellState() : base()
        {
            this.RuleFor(item => item.TestCellStateEnum).NotNull().BuildWithError();
        }
    }
}
