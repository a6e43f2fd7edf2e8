/*
 * Checks a ChangeCellBuildTag command with one included component for its cell tag. The tag is the
 * only value the aggregate copies into the tag-changed event.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Commands.CellBuild;


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild;

public class ChangeCellBuildTagValidator: CommandValidator<ChangeCellBuildTag>
{
    public ChangeCellBuildTagValidator()
    {
        this.Include(new CellTag<ChangeCellBuildTag>());
    }
}
