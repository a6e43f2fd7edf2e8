/*
 * Validates a CellBuildStartExperiment command by including components for its cell group,
 * experiment and experiment cell IDs. The aggregate copies these three fields into the started
 * event together with the two names, and the names get no component here.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Commands.CellBuild;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild;

public class CellBuildStartExperimentValidator: CommandValidator<CellBuildStartExperiment>
{
    public CellBuildStartExperimentValidator()
    {
        this.Include(new CellGroupId<CellBuildStartExperiment>());

        this.Include(new ExperimentId<CellBuildStartExperiment>());

        this.Include(new ExperimentCellId<CellBuildStartExperiment>());

    }
}
