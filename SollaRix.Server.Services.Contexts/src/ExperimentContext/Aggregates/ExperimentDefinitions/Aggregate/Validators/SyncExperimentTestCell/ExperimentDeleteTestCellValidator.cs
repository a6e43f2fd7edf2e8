/*
 * Checks ExperimentDeleteTestCell commands with only the shared TestCellId rule set. No cell group
 * rules are included, unlike the disassemble and remove-available validators.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.SyncExperimentTestCell;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class ExperimentDeleteTestCellValidator : Contract.Infrastructure.Commands.CommandValidator<ExperimentDeleteTestCell>
{
    public ExperimentDeleteTestCellValidator()
    {
        Include(new TestCellId<ExperimentDeleteTestCell>());
        
    }
}
