/*
 * Checks a ChangeCellBuildState command with one included component for its test cell state. The
 * aggregate still maps a null state to the enum default when it builds the event.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Commands.CellBuild;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild;

public class ChangeCellBuildStateValidator: CommandValidator<ChangeCellBuildState>
{
    public ChangeCellBuildStateValidator() 
    { 
        this.Include(new TestCellStateEnum<ChangeCellBuildState>());
    }
}
