/*
 * Validates ChangeAvailableTestCells by adding two shared rule components through Include: a cell
 * group id check and a reusable test cell list check. The injected ReusableTestCell read model
 * reader goes only to the list component, which is the only component here given a reader.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellGroups;

public class ChangeAvailableTestCellsValidator : CommandValidator<ChangeAvailableTestCells>
{
    public ChangeAvailableTestCellsValidator(IReadModelReader<ReusableTestCell> reader)
    {
        Include(new CellGroupId<ChangeAvailableTestCells>());
        Include(new ReusableTestCellsList<ChangeAvailableTestCells>(reader));
    }
}
