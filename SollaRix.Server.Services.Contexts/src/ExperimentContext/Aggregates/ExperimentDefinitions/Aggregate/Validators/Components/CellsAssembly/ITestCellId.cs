/*
 * Exposes a read-write TestCellId Guid on commands, matching the TestCellId member of
 * ITestCellPropertyEntity.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

public interface ITestCellId : ICommand
{
    Guid TestCellId { get; set; }
}
