/*
 * Lets any command carrying a test cell Guid share one contract.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

public interface ITestCellId : ICommand
{
    Guid TestCellId { get; set; }
}
