/*
 * Validates RemoveCellAssignment with only the experiment cell id and cell group id components.
 * Compared with AssignCellValidator it leaves out the channel, device and reader-based checks, so
 * its constructor takes no parameters.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssignment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellsAssignment;

public class RemoveCellAssignmentValidator : CommandValidator<RemoveCellAssignment>
{
    public RemoveCellAssignmentValidator()
    {
        Include(new ExperimentCellId<RemoveCellAssignment>());
        Include(new CellGroupId<RemoveCellAssignment>());
    }
}
