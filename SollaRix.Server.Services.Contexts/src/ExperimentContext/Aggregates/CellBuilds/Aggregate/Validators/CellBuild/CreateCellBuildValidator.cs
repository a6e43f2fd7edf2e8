/*
 * Validates a CreateCellBuild command by including components for tag, experiment, experiment
 * cell, cell group, both electrode weights, materials, state, test cell and type name. Electrolyte
 * volume, both names, capabilities and build number have no component here, though the aggregate
 * copies them into the created event.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Commands.CellBuild;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild;

public class CreateCellBuildValidator: CommandValidator<CreateCellBuild>
{
    public CreateCellBuildValidator()
    {
        this.Include(new CellTag<CreateCellBuild>());

        this.Include(new ExperimentId<CreateCellBuild>());

        this.Include(new ExperimentCellId<CreateCellBuild>());

        this.Include(new CellGroupId<CreateCellBuild>());

        this.Include(new Electrode1Weight<CreateCellBuild>());

        this.Include(new Electrode2Weight<CreateCellBuild>());

        this.Include(new CellBuildMaterial<CreateCellBuild>());

        this.Include(new TestCellStateEnum<CreateCellBuild>());

        this.Include(new TestCellId<CreateCellBuild>());

        this.Include(new TypeName<CreateCellBuild>());
    }
}
